namespace RENVAREX.EvveTix.BridgeShared
{
    using System.ComponentModel;
    using System.ComponentModel.DataAnnotations;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Base of the bindable settings, profiles and items: raises PropertyChanged and validates a
    /// property value against its DataAnnotations. It adds no public state, as its subclasses are
    /// serialized to JSON.
    /// </summary>
    public abstract class BindableBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Throws a ValidationException when the value breaks an attribute of the property.
        /// </summary>
        protected void ValidateProperty(string propertyName, object value)
        {
            Validator.ValidateProperty(value, new ValidationContext(this, null, null) { MemberName = propertyName });
        }
    }
}
