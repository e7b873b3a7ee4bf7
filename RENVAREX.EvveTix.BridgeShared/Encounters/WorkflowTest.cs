/*
 * Holds one workflow test: its master id, name, display order and the category it belongs to. The
 * category link is left out of JSON and data-contract serialization, so a serialized test does not
 * pull in its category, whose own list points back to the test.
 */
using System;

namespace RENVAREX.EvveTix.BridgeShared.Encounters
{
    [Serializable]
    public class WorkflowTest
    {
        #region fields
        private long _masterId;
        private string _name = string.Empty;
        private int _displayOrder;

        private TestCategory _testCategory;
        #endregion fields

        #region properties
        public long MasterId
        {
            get { return _masterId; }
            set { _masterId = value; }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public int DisplayOrder
        {
            get { return _displayOrder; }
            set { _displayOrder = value; }
        }

        [Newtonsoft.Json.JsonIgnore]
        [System.Runtime.Serialization.IgnoreDataMember]
        public TestCategory TestCategory
        {
            get { return _testCategory; }
            set { _testCategory = value; }
        }
        #endregion properties

        #region constructors
        /// <summary>
        /// The parameterless constructor lets serializers create an instance and fill it through
        /// the setters.
        /// </summary>
        public WorkflowTest() { }

        public WorkflowTest(long masterId, string name, int displayOrder, TestCategory testCategory)
        {
            MasterId = masterId;
            Name = name;
            DisplayOrder = displayOrder;
            TestCategory = testCategory;
        }
        #endregion constructors
    }
}
