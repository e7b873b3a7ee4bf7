using System;
using System.Collections.Generic;

namespace RENVAREX.EvveTix.BridgeShared.CommonFileTypes
{
    /// <summary>
    /// "an enumeration of all possible fileType groupings."
    /// </summary>
    public enum FileTypeGroup
    {
        COMPRESSED,
        IMAGE_RASTER,
        IMAGE_VECTOR,
        TEXTFILE,
        VIDEO
    }

    /// <summary>
    /// "a class for fileTypes. Each item should
    /// contain the following informaiton:
    /// 1) A fileType ID (typically an integer)
    /// 2) a list of accepted file extensions that can be used to restrict the types of
    /// files to upload for this project"
    /// </summary>
    public interface IFileType
    {
        /// <summary>
        /// The comment above describes this ID as typically an integer, but it is declared as long.
        /// </summary>
        long FileTypeId { get; set; }
        FileTypeGroup FileTypeGroup { get; set; }
        String Name { get; set; }
        String Description { get; set; }
        String MIMEType { get; set; }
        /// <summary>
        /// Extensions are listed in lower case with the leading dot, as in ".jpg".
        /// </summary>
        List<string> FileExtensions { get; set; } // e.g. ".jpg"
    }

}
