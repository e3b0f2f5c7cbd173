/*
 * Checks PDF-to-XML and PDF-to-TXT conversion at two levels. Some tests write real PDFs with
 * PdfPig and run the whole job through Run.Main. Others build a PdfPagesToXML by hand in the
 * text-with-coordinates layout and call its parser and writers directly. The hand-built path skips
 * the PDF reader, so its coordinates are exact round numbers of points. Settings are either saved
 * before a full run or set only in Program.regSettings for the direct calls.
 */
using System.IO;
using System.Linq;
using System.Xml;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.Fonts.Standard14Fonts;
using UglyToad.PdfPig.Writer;
using Xunit;

namespace eDocPluginXML.Tests
{
    public class ConversionTests
    {
        /// <summary>
        /// Pages joins each record's fields with this string, so PrepareTextElements must split on
        /// the same one.
        /// </summary>
        private const string Separator = "#$#$#";

        /// <summary>
        /// A grey PNG of one pixel.
        /// </summary>
        private const string Png = "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAAAAAA6fptVAAAACklEQVR4nGNoAAAAggCBd81ytgAAAABJRU5ErkJggg==";

        /// <summary>
        /// An A4 PDF with the given pages, each a list of text lines set 14 points apart from 72
        /// points below the top, starting 72 points from the left, and an image below them.
        /// </summary>
        private static void WritePdf(string path, params string[][] pages)
        {
            PdfDocumentBuilder builder = new PdfDocumentBuilder();
            PdfDocumentBuilder.AddedFont font = builder.AddStandard14Font(Standard14Font.Helvetica);
            foreach (string[] lines in pages)
            {
                PdfPageBuilder page = builder.AddPage(595, 842);
                for (int i = 0; i < lines.Length; i++)
                    page.AddText(lines[i], 12, new PdfPoint(72, 770 - 14 * i), font);
                // Gives every page one image, drawn as a 72-point square near the bottom left.
                page.AddPng(System.Convert.FromBase64String(Png), new PdfRectangle(72, 72, 144, 144));
            }
            File.WriteAllBytes(path, builder.Build());
        }

        private static XmlElement[] Elements(string xmlFile, string name)
        {
            XmlDocument document = new XmlDocument();
            document.Load(xmlFile);
            // Returns the matching elements of every page in document order, so index 20 is the
            // 21st word of the file.
            return document.GetElementsByTagName(name).Cast<XmlElement>().ToArray();
        }

        private static string[] Numbered(string prefix, int count)
        {
            // For example, Numbered("Word", 3) gives Word1, Word2, Word3.
            return Enumerable.Range(1, count).Select(i => prefix + i).ToArray();
        }

        /// <summary>
        /// A parsed page of the given words, each one a line, in the layout that
        /// GetPageTextWithCoords gives: the word at 72 points from the left and 10 points high.
        /// </summary>
        private static PdfPagesToXML Pages(string[] words)
        {
            PdfPagesToXML pages = new PdfPagesToXML();
            PdfPageInfo page = new PdfPageInfo();
            page.index = 1;
            page.Width = 595;
            page.Height = 842;
            for (int i = 0; i < words.Length; i++)
            {
                string top = (100 + 14 * i).ToString();
                string bottom = (110 + 14 * i).ToString();
                // The corners go top-left, top-right, bottom-right, bottom-left, making a box 36
                // points wide and 10 high. For i = 0 the record is 72, 100, 108, 100, 108, 110,
                // 72, 110, then Word1 and "\r\n". The trailing line break lets the records be
                // appended one after another.
                page.textCoords += string.Join(Separator, "72", top, "108", top, "108", bottom, "72", bottom, words[i] + "\r\n");
            }
            // The text has no line break after the last word.
            page.textPage = string.Join("\r\n", words);
            pages.pagesText.Add(page);
            // Parses the page's textCoords into words before any writer runs.
            pages.PrepareTextElements();
            return pages;
        }

        /// <summary>
        /// The output paths of a.pdf in a new folder; they are set only for a PDF that exists.
        /// </summary>
        private static PairFiles NewPairFiles()
        {
            string folder = Run.NewFolder();
            // An empty file is enough here, because only its existence matters.
            File.WriteAllText(Path.Combine(folder, "a.pdf"), "");
            return new PairFiles(folder, "a.pdf");
        }

        [Fact]
        public void JobWritesEveryPageAndWordAndCutsPastTheTwentiethInDemo()
        {
            Run.SaveSettings(UnitInfo.MM, GeneratedCase.XML);
            string folder = Run.NewFolder();
            WritePdf(Path.Combine(folder, "a.pdf"), new[] { "Hello brave world" }, new[] { "Second page" });
            WritePdf(Path.Combine(folder, "b.pdf"), Numbered("Word", 25));

            // missing.pdf sits between two real files. The job must skip it and still convert
            // b.pdf.
            Run.Main("/LANG=en", "/FOLDER=" + folder, "/FILES=a.pdf|missing.pdf|b.pdf");

            XmlElement[] pages = Elements(Path.Combine(folder, "a.xml"), "Page");
            Assert.Equal(new[] { "1", "2" }, pages.Select(p => p.GetAttribute("index")));
            // The page width of 595 points is 595 × 25.4 / 72 = 209.902 mm.
            Assert.Equal("209.90", pages[0].GetAttribute("width"));
            XmlElement[] words = Elements(Path.Combine(folder, "a.xml"), "Element");
            Assert.Equal(new[] { "Hello", "brave", "world", "Second", "page" }, words.Select(w => w.GetAttribute("Text")));
            Assert.Equal("25.40", words[0].GetAttribute("left"));
            // The word box is taken from the glyphs, not the baseline. Its top lies about 8.6
            // points, or 3.04 mm, above the baseline that is 72 points down, which puts it about
            // 63.4 points, or 22.36 mm, below the page top.
            Assert.Equal("22.36", words[0].GetAttribute("top"));
            Assert.Equal("3.04", words[0].GetAttribute("height"));
            Assert.Equal("MM", Elements(Path.Combine(folder, "a.xml"), "eDocXML")[0].GetAttribute("unit_info"));

            words = Elements(Path.Combine(folder, "b.xml"), "Element");
            Assert.Equal(25, words.Length);
            Assert.Equal("Word20", words[19].GetAttribute("Text"));
            // Past the 20th word, values keep their first two characters followed by "...". Word21
            // becomes "Wo..." and 25.40 becomes "25...".
            Assert.Equal("Wo...", words[20].GetAttribute("Text"));
            Assert.Equal("25...", words[20].GetAttribute("left"));
            Assert.False(File.Exists(Path.Combine(folder, "missing.xml")));
            // With the XML setting, no TXT file is written.
            Assert.False(File.Exists(Path.Combine(folder, "a.txt")));
        }

        [Theory]
        [InlineData(GeneratedCase.TXT, false)]
        [InlineData(GeneratedCase.XML_TXT, true)]
        public void GeneratedCasePicksTheWriters(GeneratedCase generatedCase, bool xml)
        {
            Run.SaveSettings(UnitInfo.MM, generatedCase);
            string folder = Run.NewFolder();
            WritePdf(Path.Combine(folder, "a.pdf"), new[] { "First line", "Second line" });

            Run.Main("/LANG=en", "/FOLDER=" + folder, "/FILES=a.pdf");

            // The TXT file is written under both settings. Each page's lines sit between numbered
            // start and end markers, and two lines stay well inside the 20-line demo limit.
            Assert.Equal(new[] { "$$Start 1$$", "First line", "Second line", "$$End 1$$" }, File.ReadAllLines(Path.Combine(folder, "a.txt")));
            Assert.Equal(xml, File.Exists(Path.Combine(folder, "a.xml")));
        }

        [Fact]
        public void GermanCultureGivesTheSameCoordinates()
        {
            Run.SaveSettings(UnitInfo.MM, GeneratedCase.XML);
            string folder = Run.NewFolder();
            WritePdf(Path.Combine(folder, "a.pdf"), new[] { "Hello brave world" });

            Run.Main("/LANG=de", "/FOLDER=" + folder, "/FILES=a.pdf");
            // The German output is read before the English run overwrites a.xml in the same
            // folder.
            string german = File.ReadAllText(Path.Combine(folder, "a.xml"));
            Run.Main("/LANG=en", "/FOLDER=" + folder, "/FILES=a.pdf");

            Assert.Equal(File.ReadAllText(Path.Combine(folder, "a.xml")), german);
            // A decimal point, not a comma, under /LANG=de.
            Assert.Contains("left=\"25.40\"", german);
        }

        [Fact]
        public void FullWritersKeepEveryWordAndLine()
        {
            // Only the in-memory setting is changed, since the writers are called directly and no
            // run reads the stored one.
            Program.regSettings.unitInfo = UnitInfo.MM;
            string[] words = Numbered("Word", 25);
            PairFiles file = NewPairFiles();

            PdfPagesToXML pages = Pages(words);
            // The second argument false gives the full output, so all 25 words stay uncut.
            pages.WriteToXML(file, false);
            pages.WriteToTXT(file, false);

            Assert.Equal(words, Elements(file.XmlFile, "Element").Select(w => w.GetAttribute("Text")));
            // The 36-point box of the Pages layout is 36 × 25.4 / 72 = 12.70 mm wide.
            Assert.Equal("12.70", Elements(file.XmlFile, "Element")[24].GetAttribute("width"));
            Assert.Equal(new[] { "$$Start 1$$" }.Concat(words).Concat(new[] { "$$End 1$$" }), File.ReadAllLines(file.TxtFile));
        }

        [Theory]
        [InlineData(UnitInfo.Inch, "1.00", "8.26")]
        [InlineData(UnitInfo.Points, "72.00", "595.00")]
        public void UnitSettingConvertsFromPoints(UnitInfo unitInfo, string left, string pageWidth)
        {
            Program.regSettings.unitInfo = unitInfo;
            PairFiles file = NewPairFiles();

            Pages(new[] { "Word" }).WriteToXML(file, false);

            Assert.Equal(left, Elements(file.XmlFile, "Element")[0].GetAttribute("left"));
            // In inches, 72 points become 1.00 and 595 / 72 = 8.2638 becomes 8.26. In points, the
            // values stay as they are.
            Assert.Equal(pageWidth, Elements(file.XmlFile, "Page")[0].GetAttribute("width"));
            Assert.Equal(unitInfo.ToString(), Elements(file.XmlFile, "eDocXML")[0].GetAttribute("unit_info"));
        }

        [Fact]
        public void ParserTakesALastRecordWithoutLineBreakAndZeroesABadField()
        {
            Program.regSettings.unitInfo = UnitInfo.Points;
            PdfPageInfo page = new PdfPageInfo();
            // The second record has no trailing line break, a word with a space in it, and the
            // non-number x as its second field.
            page.textCoords = "1|2|3|4|5|6|7|8|first\r\n10|x|30|40|50|60|70|80|last word";

            PdfPageTextElements elements = new PdfPageTextElements();
            elements.GetPagesElements(page, "|");

            Assert.Equal(new[] { "first", "last word" }, elements.textElements.Select(e => e.Word));
            Assert.Equal(8f, elements.textElements[0].BottomLeftY);
            Assert.Equal(10f, elements.textElements[1].TopLeftX);
            // The field x gives 0, while the record's other fields still parse.
            Assert.Equal(0f, elements.textElements[1].TopLeftY);
            Assert.Equal(80f, elements.textElements[1].BottomLeftY);
        }

        [Fact]
        public void DemoCutsValuesAndTxtLinesPastTheTwentieth()
        {
            PdfPagesToXML pages = new PdfPagesToXML();
            // Position 20 is kept whole. From 21 on, a value keeps two characters plus "...", but
            // a two-character value stays unchanged.
            Assert.Equal("123.45", pages.Demo("123.45", 20));
            Assert.Equal("12...", pages.Demo("123.45", 21));
            Assert.Equal("ab", pages.Demo("ab", 21));

            PairFiles file = NewPairFiles();
            string[] lines = Numbered("Line ", 20).Concat(new[] { "Total due now", "abc", "ab" }).ToArray();

            Pages(lines).WriteToTXT(file, true);

            string[] written = File.ReadAllLines(file.TxtFile);
            // written[0] is the start marker, so the first 20 lines come through whole.
            Assert.Equal("Line 20", written[20]);
            // Past the 20th line, the first word keeps three characters plus "..." and each word
            // is followed by a space. "Total due now" becomes "Tot... due now ", while "ab" stays
            // as it is.
            Assert.Equal(new[] { "Tot... due now ", "abc... ", "ab", "$$End 1$$" }, written.Skip(21));
        }
    }
}
