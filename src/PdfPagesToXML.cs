/*
 * Turns per-page PDF data into an XML layout file and a plain-text file. Callers fill pagesText,
 * then PrepareTextElements builds one PdfPageTextElements per page into textElements. The writers
 * read only textElements, so that call must come first, and calling it twice appends every page
 * again. WriteToXML emits each page's size and each word's text with left, top, width and height,
 * while WriteToTXT emits each page's text between start and end markers. With isDemo set, both
 * hand off to demo variants that keep the first 20 counted items intact and shorten later values
 * with the demoMark resource.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
namespace eDocPluginXML
{
    //EXTRAXT PAGE INFORMATION (TEXT can contain also disturbing strings)

    public class PdfPageInfo
    {
        /// <summary>
        /// Written as-is into the XML index attribute and into the "$$Start n$$" and "$$End n$$"
        /// markers of the text output.
        /// </summary>
        public int index;

        /// <summary>
        /// Only reading passes the stored value through Program.UnitValued, while the setter stores
        /// the raw value, so writing back a value that was read applies that conversion twice.
        /// </summary>
        public float Width
        {
            get { return Program.UnitValued(width); }
            set { width = value; }
        }
        /// <summary>
        /// Converted on read and stored raw on write, exactly like Width.
        /// </summary>
        public float Height
        {
            get { return Program.UnitValued(height); }
            set { height = value; }
        }

        public string textCoords = "";
        /// <summary>
        /// Page text that the TXT writers trim of leading and trailing CR/LF and, in demo mode,
        /// split on "\r\n".
        /// </summary>
        public string textPage = "";

        public List<string> image_resources = new List<string>();
        public int image_count;

        private float width;
        private float height;
    }

    //CONTAINS ALL PAGES WITH INFORMATION
    public class PdfPagesToXML
    {
        /// <summary>
        /// Passed unchanged to every page's GetPagesElements call in PrepareTextElements.
        /// </summary>
        public string separator = "#$#$#";
        public List<PdfPageInfo> pagesText = new List<PdfPageInfo> { };
        public List<PdfPageTextElements> textElements = new List<PdfPageTextElements> { };

        /// <summary>
        /// Appends in pagesText order, so textElements[i] matches pagesText[i] only if textElements
        /// was empty before the call.
        /// </summary>
        public void PrepareTextElements()
        {
            int index = 0;
            PdfPageTextElements pgElems;
            foreach (PdfPageInfo page in pagesText)
            {
                pgElems = new PdfPageTextElements();
                //extract page elements (texts and bounds)
                pgElems.GetPagesElements(page, separator);
                textElements.Add(pgElems);
                index++;
            }
        }

        /// <summary>
        /// A null document or element is ignored, and any exception from creating or appending the
        /// attribute is swallowed, so a failed attribute is simply missing from the output and does
        /// not end the page.
        /// </summary>
        private void AppendAttribute(XmlDocument xmlDoc, XmlElement elem, string name, string value)
        {
            if (xmlDoc == null) return;
            if (elem == null) return;
            try
            {
                XmlAttribute attr = xmlDoc.CreateAttribute(name);
                attr.Value = value;
                elem.Attributes.Append(attr);
            }
            catch { }
        }
        /// <summary>
        /// Returns sin unchanged while counterDemo is 20 or less, and also for strings of up to two
        /// characters; otherwise it keeps the first two characters and appends demoMark. Example:
        /// Demo("123.45", 21) gives "12" plus the mark, but Demo("7", 25) stays "7".
        /// </summary>
        public string Demo(string sin, int counterDemo)
        {
            if (counterDemo <= 20)
                return sin;
            string s = sin;
            if (sin.Length <= 2) return sin;
            s = sin.Substring(0, 2);
            s += eDocPluginXML.Properties.Resources.demoMark;
            // Each "...." in the joined string becomes "...", replaced left to right without
            // rescanning the result.
            s = s.Replace("....", "...");

            return s;
        }
        /// <summary>
        /// One counter spans the whole document: each Text attribute is evaluated before the
        /// increment and the four coordinates after it, and each finished page adds one more.
        /// Trace: with 20 words on the first page, word 20 keeps its text (counter 20), but its
        /// left, top, width and height use 21 and are shortened, as is every later value longer
        /// than two characters.
        /// </summary>
        public void WriteToXMLDemo(PairFiles file)
        {
            int counterDemo = 1;
            XmlDocument document = new XmlDocument();
            //Create Root Element
            document.LoadXml("<eDocXML> </eDocXML>");
            XmlElement elemRoot = document.DocumentElement;

            // Appends " DEMO " and the pluginTitle resource to the PDF path, so demo output can be
            // told apart by its root attribute.
            AppendAttribute(document, elemRoot, "source_path", file.PdfFile + " DEMO " + eDocPluginXML.Properties.Resources.pluginTitle);
            AppendAttribute(document, elemRoot, "unit_info", Program.regSettings.unitInfo.ToString());

            // An exception anywhere in the page loop stops adding pages, but the partly built
            // document is still saved below.
            try
            {
                foreach (PdfPageTextElements pgElems in textElements)
                {
                    XmlElement elemPage = document.CreateElement("Page");
                    AppendAttribute(document, elemPage, "index", Demo(pgElems.pageInfo.index.ToString(), counterDemo));
                    // The invariant "0.00" format gives two decimals and a dot separator on any
                    // machine culture, e.g. 12.5 becomes "12.50" and 3.14159 becomes "3.14".
                    AppendAttribute(document, elemPage, "width", Demo(pgElems.pageInfo.Width.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture.NumberFormat), counterDemo));
                    AppendAttribute(document, elemPage, "height", Demo(pgElems.pageInfo.Height.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture.NumberFormat), counterDemo));
                    //Create Text Elements
                    XmlElement elemTexts = document.CreateElement("Texts");
                    if (pgElems.textElements != null)
                    {
                        foreach (PdfPageTextElement txtElem in pgElems.textElements)
                        {
                            XmlElement elemText = document.CreateElement("Element");
                            AppendAttribute(document, elemText, "Text", Demo(txtElem.Word, counterDemo));
                            counterDemo++;
                            // Width and height are absolute differences, so corner order does not
                            // matter; e.g. TopLeftX 40 and TopRightX 10 give width 30.
                            float width = txtElem.TopRightX - txtElem.TopLeftX;
                            if (width < 0) width = -width;
                            float height = txtElem.BottomLeftY - txtElem.TopLeftY;
                            if (height < 0) height = -height;
                            AppendAttribute(document, elemText, "left", Demo(txtElem.TopLeftX.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture.NumberFormat), counterDemo));
                            AppendAttribute(document, elemText, "top", Demo(txtElem.TopLeftY.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture.NumberFormat), counterDemo));
                            AppendAttribute(document, elemText, "width", Demo(width.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture.NumberFormat), counterDemo));
                            AppendAttribute(document, elemText, "height", Demo(height.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture.NumberFormat), counterDemo));
                            elemTexts.AppendChild(elemText);
                        }
                    }
                    elemPage.AppendChild(elemTexts);

                    elemRoot.AppendChild(elemPage);
                    counterDemo++;
                }
            }
            catch
            {
            }
            // The root's OuterXml carries no XML declaration; File.WriteAllText saves it as UTF-8,
            // replaces an existing file, and any failure is shown in a message box instead of
            // propagating.
            string s = document.DocumentElement.OuterXml;
            try
            {
                File.WriteAllText(file.XmlFile, s);
            }
            catch (Exception exp)
            {
                System.Windows.Forms.MessageBox.Show(exp.Message); 
            }
        }

        //CREATE XML FILE
        public void WriteToXML(PairFiles file, bool isDemo)
        {
            // Demo output has its own writer and returns without building the full document.
            if (isDemo)
            {
                WriteToXMLDemo(file);
                return;
            }
            XmlDocument document = new XmlDocument();
            //Create Root Element
            document.LoadXml("<eDocXML> </eDocXML>");
            XmlElement elemRoot = document.DocumentElement;

            AppendAttribute(document, elemRoot, "source_path", file.PdfFile);
            AppendAttribute(document, elemRoot, "unit_info", Program.regSettings.unitInfo.ToString());

            // As in the demo writer, an exception ends the page loop early and the partial
            // document is still saved.
            try
            {
                int counter = 1;
                foreach (PdfPageTextElements pgElems in textElements)
                {
                    XmlElement elemPage = document.CreateElement("Page");
                    AppendAttribute(document, elemPage, "index", pgElems.pageInfo.index.ToString());
                    AppendAttribute(document, elemPage, "width", pgElems.pageInfo.Width.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture.NumberFormat));
                    AppendAttribute(document, elemPage, "height", pgElems.pageInfo.Height.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture.NumberFormat));
                    //Create Text Elements
                    XmlElement elemTexts = document.CreateElement("Texts");
                    if (pgElems.textElements != null)
                    {
                        foreach (PdfPageTextElement txtElem in pgElems.textElements)
                        {
                            XmlElement elemText = document.CreateElement("Element");
                            AppendAttribute(document, elemText, "Text", txtElem.Word);
                            float width = txtElem.TopRightX - txtElem.TopLeftX;
                            if (width < 0) width = -width;
                            float height = txtElem.BottomLeftY - txtElem.TopLeftY;
                            if (height < 0) height = -height;
                            AppendAttribute(document, elemText, "left", txtElem.TopLeftX.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture.NumberFormat));
                            AppendAttribute(document, elemText, "top", txtElem.TopLeftY.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture.NumberFormat));
                            AppendAttribute(document, elemText, "width", width.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture.NumberFormat));
                            AppendAttribute(document, elemText, "height", height.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture.NumberFormat));
                            elemTexts.AppendChild(elemText);
                        }
                    }
                    elemPage.AppendChild(elemTexts);

                    elemRoot.AppendChild(elemPage);
                    counter++;
                }
            }
            catch
            {
            }

            //Save XML File
            string s = document.DocumentElement.OuterXml;
            try
            {
                File.WriteAllText(file.XmlFile, s);
            }
            catch (Exception exp)
            {
                System.Windows.Forms.MessageBox.Show(exp.Message);
            }
        }

        /// <summary>
        /// Each page's text is a single entry in Lines, so its inner line breaks are written
        /// unchanged between the markers. Any failure in creating the folder or writing the file is
        /// swallowed, with no message, unlike the XML writers.
        /// </summary>
        public void WriteToTXT(PairFiles file, bool isDemo)
        {
            if (isDemo)
            {
                WriteToTXTDemo(file);
                return;
            }
            List<string> Lines = new List<string>();
            foreach (PdfPageTextElements pgElems in textElements)
            {
                //write start page
                Lines.Add("$$Start " + pgElems.pageInfo.index.ToString() + "$$");
                // Only CR and LF are trimmed, so the markers sit directly against the text while
                // spaces and inner blank lines are kept.
                string text = pgElems.pageInfo.textPage.TrimStart(new char[] { '\r', '\n' });
                text = text.TrimEnd(new char[] { '\r', '\n' });
                Lines.Add(text);
                //write end page
                Lines.Add("$$End " + pgElems.pageInfo.index.ToString() + "$$");
            }
            try
            {
                // Creates any missing parent folders first; an existing folder is left as it is.
                Directory.CreateDirectory(Path.GetDirectoryName(file.TxtFile));
                File.WriteAllLines(file.TxtFile, Lines.ToArray());
            }

            catch { }
        }

        /// <summary>
        /// Splits on spaces, keeps words of up to three characters and cuts longer ones to three
        /// plus demoMark, and gives every word a trailing space. Example: "Hello big world" gives
        /// "Hel"+mark+" ", "big ", "wor"+mark+" ". Strings under three characters come back
        /// unchanged, but a lone word is cut even at exactly three characters.
        /// </summary>
        private string GetDemoLine(string sLine)
        {
            string sOut = "";
            if (sLine.Length == 0) return "";
            if (sLine.Length < 3) return  sLine;
            string s;

            if (sLine.IndexOf(" ") < 0)
            { 
            //length small and only 1 word 
                s = sLine.Substring(0, 3) + eDocPluginXML.Properties.Resources.demoMark + " ";
                s = s.Replace("....", "..."); 
                return s;
            }            int spaceIndex = sLine.IndexOf(" ");
            //changeable
            while (sLine.Length > 0)
            {
                // A space at index 0, from a leading or doubled space, takes the else branch, so
                // the rest of the line is handled as one final word; "ab  cd" yields "ab " then "
                // cd ".
                if (spaceIndex > 0)
                {
                    string sh = sLine.Substring(0, spaceIndex);
                    if (sh.Length > 3)
                    {
                        s = sh.Substring(0, 3) + eDocPluginXML.Properties.Resources.demoMark + " ";
                        s = s.Replace("....", "...");
                        sOut += s;
                    }
                    else
                        sOut += sh + " ";
                    sLine = sLine.Substring(spaceIndex + 1);
                }
                else
                {
                    if (sLine.Length > 3)
                    {
                        s = sLine.Substring(0, 3) + eDocPluginXML.Properties.Resources.demoMark + " "; 
                        s = s.Replace("....", "...");
                        sOut += s;
                    }
                    else
                        sOut += sLine + " ";
                    sLine = "";
                }
                spaceIndex = sLine.IndexOf(" ");
            }

            return sOut;
        }

        /// <summary>
        /// counterDemo is declared outside the page loop, so the 20 intact lines are counted across
        /// all pages, not per page, and the start and end markers are not counted.
        /// </summary>
        private void WriteToTXTDemo(PairFiles file)
        {
            List<string> Lines = new List<string>();
            //create counter for each page
            int counterDemo = 1;

            foreach (PdfPageTextElements pgElems in textElements)
            {
                //write start page
                Lines.Add("$$Start " + pgElems.pageInfo.index.ToString() + "$$");
                string text = pgElems.pageInfo.textPage.TrimStart(new char[] { '\r', '\n' });
                text = text.TrimEnd(new char[] { '\r', '\n' });
                // Lines are split on "\r\n" only, so a lone "\n" stays inside a line.
                int spaceIndex = text.IndexOf("\r\n");
                //the first 20 row we write correct
                while (text.Length > 0)
                {
                    string s = "";
                    if (spaceIndex < 0)
                    {
                        s = text;
                        text = ""; //last line
                    }
                    else
                    {
                        s = text.Substring(0, spaceIndex);
                        text = text.Substring(spaceIndex + 2);
                        spaceIndex = text.IndexOf("\r\n");
                    }
                    if (counterDemo > 20)
                    {
                        string str = GetDemoLine(s);
                        Lines.Add(str);
                    }
                    else
                        Lines.Add(s);
                    counterDemo++;
                }
                //write end page
                Lines.Add("$$End " + pgElems.pageInfo.index.ToString() + "$$");
            }
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(file.TxtFile));
                File.WriteAllLines(file.TxtFile, Lines.ToArray());
            }

            catch { }
        }
    }
}
