/*
 * Describes one file type by id, FileTypeGroup, name, description, MIME type and extension list,
 * and implements IFileType. Every member is a plain settable property except FileExtensionsText,
 * which joins the extension list each time it is read.
 */
using System.Collections.Generic;
using RENVAREX.EvveTix.BridgeShared.ConfigSettings;

namespace RENVAREX.EvveTix.BridgeShared.CommonFileTypes
{
    public class CommonFileType : IFileType
    {
        #region properties
        public long FileTypeId { get; set; }
        public FileTypeGroup FileTypeGroup { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string MIMEType { get; set; }


        /// <summary>
        /// Starts as an empty list, and the setter accepts null; FileExtensionsText returns an
        /// empty string in both cases.
        /// </summary>
        private List<string> _fileExtensions = new List<string>();
        public List<string> FileExtensions
        {
            get
            {
                return _fileExtensions;
            }
            set
            {
                _fileExtensions = value;
            }
        }
        public string FileExtensionsText
        {
            get
            {
                if ((this.FileExtensions != null) && (this.FileExtensions.Count > 0))
                {
                    string extensions = string.Empty;
                    foreach (string extension in this.FileExtensions)
                    {
                        // The separator depends on the text built so far, not on the index:
                        // ["pdf","txt"] gives "pdf, txt", but ["","txt"] gives "txt" because an
                        // empty first entry leaves the text empty.
                        if (string.IsNullOrEmpty(extensions))
                        {
                            extensions += extension;
                        }
                        else
                        {
                            extensions += ", " + extension;
                        }
                    }
                    return extensions;
                }
                else
                {
                    return string.Empty;
                }

            }

            #endregion
        }
    }
}
