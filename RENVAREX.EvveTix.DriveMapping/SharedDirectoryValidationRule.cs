using System;
using System.Globalization;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Data;

#region Log4net
// Initialize the Logger //
using log4net;
#endregion

using RENVAREX.EvveTix.BridgeShared.SystemManager;

namespace RENVAREX.EvveTix.DriveMapping
{
    public class SharedDirectoryValidationRule : ValidationRule
    {
        #region Local Variables
        // Preconfigured DataBinding Group MUST ALWAYS contain
        // bound objects in the following positional order:
        //
        // Item 0 => SharedDirectory
        #endregion

        #region Logger

        /* 
           Logger named after this type.
        */
        private static ILog _Logger = LogManager.GetLogger(typeof(SharedDirectoryValidationRule).Name);

        #endregion

        #region Class Methods
        /************************************************************
         BEGIN ValidationRule Implementation Methods
         ************************************************************/

        /* Custom Validation Rule example:
        http://www.wpftutorial.net/DataValidation.html#Validation_Rules
         */
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            string logMessage = "Method " + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().Name + " called.";
            _Logger.Info(logMessage);

            ValidationResult result = ValidationResult.ValidResult;

            BindingGroup bg = (BindingGroup)value;

            // Get the first Item in the BindingGroup Items list
            // The pre-configure the BindingGroup in the UI for context at
            // 0: SharedDirectory
            SharedDirectory sd = (SharedDirectory)bg.Items[0];

            // Get the value for the bound object
            object objVal = null;
            if (!bg.TryGetValue(sd, "ShareName", out objVal))
            {
                return new ValidationResult(false,
                    "Unable to retrieve ShareName from BindingGroup.");
            }

            // Be sure to convert value to it's native/expected type; a null value converts to empty.
            if(string.IsNullOrEmpty(Convert.ToString(objVal)))
            {
                return new ValidationResult(false,
                "The ShareName is required.");
            }

            return result;
        }
        /************************************************************
         END ValidationRule Implementation Methods
         ************************************************************/
        #endregion Class Methods
    }
}
