namespace RENVAREX.EvveTix.BridgeShared.DorriTor
{
    using RENVAREX.EvveTix.BridgeShared.CommonFileTypes;
    using log4net;
    using log4net.Config;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Text.RegularExpressions;

    /// <summary>
    /// Defines the <see cref="FileTypeFilterMatch" />
    /// </summary>
    public class FileTypeFilterMatch : IFilterMatch
    {
        /// <summary>
        /// Defines the _commonFileType
        /// </summary>
        private CommonFileType _commonFileType;

        /// <summary>
        /// Defines the _Logger
        /// </summary>
        static ILog _Logger = LogManager.GetLogger(typeof(FileTypeFilterMatch).Name);

        /// <summary>
        /// Gets or sets the CommonFileType
        /// </summary>
        public CommonFileType CommonFileType
        {
            get 
            {
                // The getter never returns null; a null set through the setter is replaced with an
                // empty CommonFileType on the next read.
                if (_commonFileType == null)
                {
                    _commonFileType = new CommonFileType();
                }

                return _commonFileType; 
            }
            set
            {
                _commonFileType = value;
            }
        } // END public CommonFileType CommonFileType

        /// <summary>
        /// Gets the FilterText
        /// </summary>
        public string FilterText
        {
            get 
            {
                string filterText = String.Empty;
                // CommonFileType cannot be null here because the getter creates one, so the text
                // always has the form name-(extensions).
                if(CommonFileType != null)
                {
                    filterText = CommonFileType.Name + "-(" + CommonFileType.FileExtensionsText + ")";
                }
                return filterText;
            }
        } // END public string FilterText

        /// <summary>
        /// Initializes a new instance of the <see cref="FileTypeFilterMatch"/> class.
        /// </summary>
        public FileTypeFilterMatch()
        {
            _commonFileType = new CommonFileType();
        } // END public FileTypeFilterMatch()

        /// <summary>
        /// Initializes a new instance of the <see cref="FileTypeFilterMatch"/> class.
        /// </summary>
        /// <param name="commonFileType">The commonFileType<see cref="CommonFileType"/></param>
        public FileTypeFilterMatch(CommonFileType commonFileType)
        {
            _commonFileType = commonFileType;
        } // END public FileTypeFilterMatch(CommonFileType commonFileType)

        /// <summary>
        /// The IsMatch
        /// </summary>
        /// <param name="itemToMatch">The itemToMatch<see cref="FileInfo"/></param>
        /// <returns>The <see cref="bool"/></returns>
        public bool IsMatch(FileInfo itemToMatch)
        {
            bool blnMatch = false;

            // A null file gives false without logging; every other file goes through
            // DoesFileMatch.
            if (itemToMatch != null)
            {
                return DoesFileMatch(itemToMatch);
            }

            return blnMatch;
        } // END public bool IsMatch(FileInfo itemToMatch)

        /// <summary>
        /// The DoesFileMatch
        /// </summary>
        /// <param name="fileToMatch">The fileToMatch<see cref="FileInfo"/></param>
        /// <returns>The <see cref="bool"/></returns>
        private bool DoesFileMatch(FileInfo fileToMatch)
        {
            String szLogMessage = "Class " + MethodBase.GetCurrentMethod().ReflectedType.Name
                + " Method " + MethodBase.GetCurrentMethod().Name + " called with filename " + fileToMatch.Name;
            _Logger.Info(szLogMessage);

            bool blnMatch = false;
            // Only the extension is lowercased, and FileInfo includes the leading dot, so a match
            // needs a list entry like ".pdf" written in lowercase with the dot; a file without an
            // extension is compared as an empty string.
            string szFileExtToMatch = fileToMatch.Extension.ToLower();
            // Equality is exact, so ".PDF" in the list never matches, and a file named "a.tar.gz"
            // is compared only by ".gz".
            List<string> lstMatchFound = this.CommonFileType.FileExtensions.
                Where(p => p == szFileExtToMatch).ToList();
            if (lstMatchFound != null && lstMatchFound.Count > 0)
            {
                szLogMessage = String.Format("Match Found: filename {0} with extension ({1}) matches {2}."
                , fileToMatch.Name, szFileExtToMatch, String.Join(", ", lstMatchFound));
                _Logger.Info(szLogMessage);
                blnMatch = true;
            } // END if(lstMatchFound != null && lstMatchFound.Count > 0)
            else
            {
                // The no-match message is built but not logged.
                szLogMessage = "No Match Found: filename " + fileToMatch.Name + " with extension (" 
                    + szFileExtToMatch + ") doesn't match.";
            } // END else

            return blnMatch;
        } // END private bool DoesFileMatch(FileInfo fileToMatch)
    } // END public class FileTypeFilterMatch : IFilterMatch
} // END namespace HIT.EvveTix.BridgeShared.DorriTor
