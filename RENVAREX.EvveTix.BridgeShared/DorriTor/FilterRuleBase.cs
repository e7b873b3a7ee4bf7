namespace RENVAREX.EvveTix.BridgeShared.DorriTor
{
    using Newtonsoft.Json;

    /// <summary>
    /// Defines the <see cref="FilterRuleBase" />
    /// </summary>
    public class FilterRuleBase
    {
        /// <summary>
        /// Defines the _filterActionType
        /// </summary>
        private FilterActionType _filterActionType;

        /// <summary>
        /// Defines the _matchType
        /// </summary>
        private MatchType _matchType;

        /// <summary>
        /// Defines the _filterMatch
        /// </summary>
        private IFilterMatch _filterMatch;

        /// <summary>
        /// Gets or sets the FilterType
        /// </summary>
        [JsonProperty(PropertyName = "filter_type")]
        public FilterActionType FilterType
        {
            // The JsonProperty names fix the serialized keys as filter_type, match_type and
            // filter_match; renaming a property does not change stored data, but changing a key
            // breaks reading profiles already saved.
            get { return _filterActionType; }
            set
            {
                _filterActionType = value;
            }
        } // END public FilterActionType FilterType

        /// <summary>
        /// Gets or sets the MatchType
        /// </summary>
        [JsonProperty(PropertyName = "match_type")]
        public MatchType MatchType
        {
            get { return _matchType; }
            set
            {
                _matchType = value;
            }
        } // END public MatchType MatchType

        /// <summary>
        /// Gets or sets the FilterMatch
        /// </summary>
        [JsonProperty(PropertyName = "filter_match")]
        [JsonConverter(typeof(InterfaceConverter<IFilterMatch, FileTypeFilterMatch>))]
        public virtual IFilterMatch FilterMatch
        {
            // FilterMatch is an interface, so the converter builds a FileTypeFilterMatch when
            // reading JSON; any other IFilterMatch type is read back as that class.
            get { return _filterMatch; }
            set
            {
                _filterMatch = value;
            }
        } // END public virtual IFilterMatch FilterMatch
    } // END public class FilterRuleBase
} // END namespace HIT.EvveTix.BridgeShared.DorriTor
