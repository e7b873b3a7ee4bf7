/*
 * Holds a fixed catalogue of thirteen file types, built anew for each instance, and maps a file
 * extension to its MIME type by searching that catalogue. Create packs an id, group, names, MIME
 * type and any number of extensions into one entry. GetMimeType first brings its input into the
 * stored form and then matches it. FileTypes returns the live list, so a caller that changes it
 * also changes later lookups on the same instance.
 */
using System.Collections.Generic;
using System.Linq;

namespace RENVAREX.EvveTix.BridgeShared.CommonFileTypes
{
    /// <summary>
    /// The catalogue of file types a filter rule can match; extensions are lower case with the
    /// leading dot, as FileInfo.Extension gives them.
    /// </summary>
    public class CommonFileTypes
    {
        /// <summary>
        /// Ids run from 1 to 13 in list order. One entry can carry several extensions, so both
        /// ".jpg" and ".jpeg" resolve to JPEG.
        /// </summary>
        private readonly List<CommonFileType> _fileTypes = new List<CommonFileType>
        {
            Create(1, FileTypeGroup.IMAGE_RASTER, "JPEG", "JPEG image", "image/jpeg", ".jpg", ".jpeg"),
            Create(2, FileTypeGroup.IMAGE_RASTER, "PNG", "PNG image", "image/png", ".png"),
            Create(3, FileTypeGroup.IMAGE_RASTER, "BMP", "Bitmap image", "image/bmp", ".bmp"),
            Create(4, FileTypeGroup.IMAGE_RASTER, "GIF", "GIF image", "image/gif", ".gif"),
            Create(5, FileTypeGroup.IMAGE_RASTER, "TIFF", "TIFF image", "image/tiff", ".tif", ".tiff"),
            Create(6, FileTypeGroup.IMAGE_RASTER, "DICOM", "DICOM image", "application/dicom", ".dcm", ".dicom"),
            Create(7, FileTypeGroup.IMAGE_VECTOR, "PDF", "PDF document", "application/pdf", ".pdf"),
            Create(8, FileTypeGroup.IMAGE_VECTOR, "SVG", "SVG image", "image/svg+xml", ".svg"),
            Create(9, FileTypeGroup.TEXTFILE, "Text", "Text file", "text/plain", ".txt"),
            Create(10, FileTypeGroup.TEXTFILE, "XML", "XML file", "text/xml", ".xml"),
            Create(11, FileTypeGroup.COMPRESSED, "ZIP", "ZIP archive", "application/zip", ".zip"),
            Create(12, FileTypeGroup.VIDEO, "MP4", "MP4 video", "video/mp4", ".mp4"),
            Create(13, FileTypeGroup.VIDEO, "AVI", "AVI video", "video/x-msvideo", ".avi")
        };

        public List<CommonFileType> FileTypes
        {
            get { return _fileTypes; }
        }

        /// <summary>
        /// The MIME type of a file extension (".jpg" or "jpg", any case);
        /// application/octet-stream when the catalogue doesn't know it.
        /// </summary>
        public string GetMimeType(string extension)
        {
            // Null becomes empty before lowercasing, so "JPG" becomes ".jpg" and resolves to
            // "image/jpeg". Null or empty input ends up as ".", which no entry holds, so it gets
            // application/octet-stream.
            string ext = (extension ?? string.Empty).ToLower();
            if (!ext.StartsWith("."))
            {
                ext = "." + ext;
            }
            // The match is an exact string comparison against each entry's extension list, and the
            // first entry in list order wins.
            CommonFileType fileType = _fileTypes.FirstOrDefault(p => p.FileExtensions.Contains(ext));
            return fileType != null ? fileType.MIMEType : "application/octet-stream";
        }

        /// <summary>
        /// The params array is copied into a new list, so each entry owns its own list of
        /// extensions.
        /// </summary>
        private static CommonFileType Create(long id, FileTypeGroup group, string name, string description, string mimeType, params string[] extensions)
        {
            return new CommonFileType
            {
                FileTypeId = id,
                FileTypeGroup = group,
                Name = name,
                Description = description,
                MIMEType = mimeType,
                FileExtensions = new List<string>(extensions)
            };
        }
    }
}
