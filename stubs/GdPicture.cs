// Replacement for the members of the GdPicture PDF SDK that Program calls; that commercial SDK
// can't be had here. The PDF work is handed on to the PdfPig package.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UglyToad.PdfPig;
using UglyToad.PdfPig.Content;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.DocumentLayoutAnalysis.TextExtractor;
using UglyToad.PdfPig.Graphics.Operations;
using UglyToad.PdfPig.Tokenization.Scanner;
using UglyToad.PdfPig.Tokens;
using UglyToad.PdfPig.Util;

namespace GdPicture
{
    public enum GdPictureStatus
    {
        OK,
        GenericError
    }

    /// <summary>
    /// The SDK's own key registration. It accepts no key and gates nothing.
    /// </summary>
    public class LicenseManager
    {
        public bool RegisterKEY(string key)
        {
            return false;
        }
    }

    public class GdPicturePDF : IDisposable
    {
        private PdfDocument document;
        private Page page;
        private List<string> imageNames;

        /// <summary>
        /// GenericError when the file can't be read as a PDF.
        /// </summary>
        public GdPictureStatus LoadFromFile(string path, bool loadInMemory)
        {
            try
            {
                document = PdfDocument.Open(path);
                return GdPictureStatus.OK;
            }
            catch
            {
                return GdPictureStatus.GenericError;
            }
        }

        public int GetPageCount()
        {
            return document.NumberOfPages;
        }

        /// <summary>
        /// The page number counts from 1.
        /// </summary>
        public GdPictureStatus SelectPage(int index)
        {
            page = document.GetPage(index);
            imageNames = GetPageImageResNames();
            return GdPictureStatus.OK;
        }

        /// <summary>
        /// In PDF points.
        /// </summary>
        public float GetPageWidth()
        {
            return (float)page.Width;
        }

        public float GetPageHeight()
        {
            return (float)page.Height;
        }

        /// <summary>
        /// One record per word: the top-left, top-right, bottom-right and bottom-left corners, X
        /// then Y, each followed by the separator, then the word and "\r\n". Points from the page's
        /// top-left corner, written in the current culture.
        /// </summary>
        public string GetPageTextWithCoords(string separator)
        {
            StringBuilder text = new StringBuilder();
            foreach (Word word in page.GetWords())
            {
                foreach (PdfPoint corner in new PdfPoint[] { word.BoundingBox.TopLeft, word.BoundingBox.TopRight, word.BoundingBox.BottomRight, word.BoundingBox.BottomLeft })
                {
                    text.Append(corner.X.ToString(CultureInfo.CurrentCulture)).Append(separator);
                    text.Append((page.Height - corner.Y).ToString(CultureInfo.CurrentCulture)).Append(separator);
                }
                text.Append(word.Text).Append("\r\n");
            }
            return text.ToString();
        }

        /// <summary>
        /// One line per text line, joined by "\r\n".
        /// </summary>
        public string GetPageText()
        {
            return ContentOrderTextExtractor.GetText(page).Replace("\n", "\r\n");
        }

        public int GetPageImageCount()
        {
            return imageNames.Count;
        }

        /// <summary>
        /// The index counts from 0.
        /// </summary>
        public string GetPageImageResName(int index)
        {
            return imageNames[index];
        }

        public GdPictureStatus CloseDocument()
        {
            document.Dispose();
            return GdPictureStatus.OK;
        }

        public void Dispose()
        {
            if (document != null)
                document.Dispose();
        }

        /// <summary>
        /// The resource names of the images that the page's content draws, in drawing order.
        /// </summary>
        private List<string> GetPageImageResNames()
        {
            List<string> names = new List<string>();
            IPdfTokenScanner scanner = document.Structure.TokenScanner;
            DictionaryToken resources;
            DictionaryToken xObjects;
            if (!page.Dictionary.TryGet(NameToken.Resources, scanner, out resources) || !resources.TryGet(NameToken.Xobject, scanner, out xObjects))
                return names;

            foreach (InvokeNamedXObject draw in page.Operations.OfType<InvokeNamedXObject>())
            {
                StreamToken stream;
                if (xObjects.TryGet(draw.Name, scanner, out stream) && NameToken.Image.Equals(stream.StreamDictionary.GetNameOrDefault(NameToken.Subtype)))
                    names.Add(draw.Name.Data);
            }
            return names;
        }
    }
}
