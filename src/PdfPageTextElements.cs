/*
 * Parses one PDF page's coordinate-annotated text into a list of word records, each holding four
 * corner points and the word itself. GetPagesElements walks the page's textCoords string one
 * record at a time: eight separator-delimited numbers, then the word up to a CRLF, then it repeats
 * on the rest until the string is empty. A number that fails to parse is kept as 0.
 * PdfPageTextElement stores the raw values and converts them only when read, through
 * Program.UnitValued, so the unit setting at read time decides what a getter returns.
 */
using System;
using System.Collections.Generic;

namespace eDocPluginXML
{
    /// <summary>
    /// Pairs one page's info with the word elements parsed from its coordinate text.
    /// </summary>
    public class PdfPageTextElements
    {
        /// <summary>
        /// Set by GetPagesElements to the page whose textCoords were parsed.
        /// </summary>
        public PdfPageInfo pageInfo;

        /// <summary>
        /// Elements are appended in the order their records appear in the page text.
        /// </summary>
        public List<PdfPageTextElement> textElements = new List<PdfPageTextElement>();

        /// <summary>
        /// Consumes pageInfo.textCoords record by record, shrinking a working copy s until it is
        /// empty. For example, with separator ";" the text "1;2;3;4;5;6;7;8;Hi\r\n9;..." gives an
        /// element with TopLeftX=1 through BottomLeftY=8 and Word "Hi", and parsing continues at
        /// "9;...". The list is never cleared, so calling this twice appends a second set of
        /// elements.
        /// </summary>
        public void GetPagesElements(PdfPageInfo pageInfo, string separator)
        {
            this.pageInfo = pageInfo;
            string s = pageInfo.textCoords;
            // One scratch value reused for all eight numbers; it is reset to 0 before each field
            // so a failed parse stores 0 rather than the previous number.
            float f = 0.0f;
            

            while (s.Length > 0)
            {
                PdfPageTextElement el = new PdfPageTextElement();
                // n marks the end of the current field; each later field's search starts just past
                // the previous separator.
                int n = s.IndexOf(separator, 0);
                int start = 0;

                // TopLeftX ########
                f = 0.0f;
                
                if (n >= 0)
                {
                    string s1 =  s.Substring(0,n);
                    try
                    {
                        // Parsing uses the current thread culture, which Main may set to de-DE or
                        // en-US before processing begins.
                        float.TryParse(s1, out f);
                    }
                    catch
                    {

                    }
                    el.TopLeftX = f;
                }


                // TopLeftY ########
                start = n + separator.Length;
                f = 0.0f;
                // The second field begins right after the first separator and runs to the next
                // one.
                n = s.IndexOf(separator, start);
                
                if (n >= 0)
                {
                    string s1 = s.Substring(start, n - start);
                    try
                    {
                        float.TryParse(s1, out f);
                    }
                    catch
                    {

                    }
                    el.TopLeftY = f;
                }

                // TopRightX ########
                start = n + separator.Length;
                f = 0.0f;
                // Each remaining number follows the same pattern: the field runs from just after
                // the last separator to the next one.
                n = s.IndexOf(separator, n + separator.Length);

                if (n >= 0)
                {
                    string s1 = s.Substring(start, n - start);
                    try
                    {
                        float.TryParse(s1, out f);
                    }
                    catch
                    {

                    }
                    el.TopRightX = f;
                }

                // TopRightY ########
                start = n + separator.Length;
                f = 0.0f;
                n = s.IndexOf(separator, n + separator.Length);

                if (n >= 0)
                {
                    string s1 = s.Substring(start, n - start);
                    try
                    {
                        float.TryParse(s1, out f);
                    }
                    catch
                    {

                    }
                    el.TopRightY = f;
                }

                // BottomRightX ########
                start = n + separator.Length;
                f = 0.0f;
                n = s.IndexOf(separator, n + separator.Length);

                if (n >= 0)
                {
                    string s1 = s.Substring(start, n - start);
                    try
                    {
                        float.TryParse(s1, out f);
                    }
                    catch
                    {

                    }
                    el.BottomRightX = f;
                }

                // BottomRightY ########
                start = n + separator.Length;
                f = 0.0f;
                n = s.IndexOf(separator, n + separator.Length);

                if (n >= 0)
                {
                    string s1 = s.Substring(start, n - start);
                    try
                    {
                        float.TryParse(s1, out f);
                    }
                    catch
                    {

                    }
                    el.BottomRightY = f;
                }

                // BottomLeftX ########
                start = n + separator.Length;
                f = 0.0f;
                n = s.IndexOf(separator, n + separator.Length);

                if (n >= 0)
                {
                    string s1 = s.Substring(start, n - start);
                    try
                    {
                        float.TryParse(s1, out f);
                    }
                    catch
                    {

                    }
                    el.BottomLeftX = f;
                }

                
                // BottomLeftY ########
                start = n + separator.Length;
                f = 0.0f;
                n = s.IndexOf(separator, n + separator.Length);

                if (n >= 0)
                {
                    string s1 = s.Substring(start, n - start);
                    try
                    {
                        float.TryParse(s1, out f);
                    }
                    catch
                    {

                    }
                    el.BottomLeftY = f;
                }

                // Text ########
                start = n + separator.Length;
                // After the eighth number, the word runs to the next CRLF, which ends the record.
                n = s.IndexOf("\r\n", start);

                if (n >= 0)
                {
                    string s1 = s.Substring(start, n - start);
                    el.Word = s1;

                    // Dropping the consumed record and its CRLF is what advances the loop to the
                    // next record.
                    s = s.Substring(n + "\r\n".Length);
                }
                else
                {
                    // A last record without a trailing CRLF takes the rest of the string as its
                    // word, and emptying s ends the loop.
                    el.Word = s.Substring(start);
                    s = "";
                }

                // The element is added even when some separators were missing; fields that were
                // not found keep their default of 0.
                this.textElements.Add(el);
            }
        }
    }

    /// <summary>
    /// One word with the four corners of its box. The setters store values exactly as given, and
    /// the getters convert them through Program.UnitValued.
    /// </summary>
    public class PdfPageTextElement
    {
        public float TopLeftX
        {
            get
            {
                // Converted on every read, so a change to regSettings.unitInfo changes values that
                // were already stored.
                return Program.UnitValued(topLeftX);
            }
            set
            {
                topLeftX = value;
            }
        }
        /// <summary>
        /// Raw value as parsed from the page text, before any unit conversion.
        /// </summary>
        private float topLeftX = 0.0f;

        public float TopLeftY
        {
            get
            {
                return Program.UnitValued(topLeftY);
            }
            set
            {
                topLeftY = value;
            }
        }
        private float topLeftY = 0.0f;

        public float TopRightX
        {
            get
            {
                return Program.UnitValued(topRightX);
            }
            set
            {
                topRightX = value;
            }
        }
        private float topRightX = 0.0f;

        public float TopRightY
        {
            get
            {
                return Program.UnitValued(topRightY);
            }
            set
            {
                topRightY = value;
            }
        }
        private float topRightY = 0.0f;

        public float BottomRightX
        {
            get
            {
                return Program.UnitValued(bottomRightX);
            }
            set
            {
                bottomRightX = value;
            }
        }
        private float bottomRightX = 0.0f;

        public float BottomRightY
        {
            get
            {
                return Program.UnitValued(bottomRightY);
            }
            set
            {
                bottomRightY = value;
            }
        }
        private float bottomRightY = 0.0f;



        public float BottomLeftX
        {
            get
            {
                return Program.UnitValued(bottomLeftX);
            }
            set
            {
                bottomLeftX = value;
            }
        }
        private float bottomLeftX = 0.0f;

        public float BottomLeftY
        {
            get
            {
                return Program.UnitValued(bottomLeftY);
            }
            set
            {
                bottomLeftY = value;
            }
        }
        private float bottomLeftY = 0.0f;
        

        /// <summary>
        /// The text between the eighth separator and the record's CRLF; it is not trimmed.
        /// </summary>
        public string Word = "";
    }
}
