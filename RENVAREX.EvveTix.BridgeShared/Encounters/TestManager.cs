/*
 * Builds an in-memory catalogue of workflow tests grouped into categories from the template list
 * that DeviceServiceHelper returns. LoadDataEx fetches the templates and then rebuilds both lists.
 * Each template category becomes a TestCategory, and each of its templates becomes a WorkflowTest
 * that goes into the flat WorkFlowTests list and into its category's own list, with a link back to
 * that category. Refresh is the same load with RefreshCache passed as true, and
 * GetWorkflowTestbyId searches the flat list.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;

using RENVAREX.EvveTix.BridgeShared.ConfigSettings;
using RENVAREX.EvveTix.BridgeShared.DeviceServiceReference;

namespace RENVAREX.EvveTix.BridgeShared.Encounters
{
    /// <summary>
    /// Groups the WorkflowTest objects of one category; DisplayOrder is copied from the service
    /// response, and nothing here sorts by it.
    /// </summary>
    public class TestCategory
    {
        #region fields
        private List<WorkflowTest> _wfTestList = new List<WorkflowTest>();
        #endregion fields

        #region properties
        public string Name { get; set; }
        public int DisplayOrder { get; set; }
        public List<WorkflowTest> WorkflowTestList
        {
            get { return _wfTestList; }
            set { _wfTestList = value; }
        }
        #endregion properties

        #region constructors
        public TestCategory() { }

        public TestCategory(string name, int displayOrder)
        {
            Name = name;
            DisplayOrder = displayOrder;
        }
        #endregion constructors
    }

    public class TestManager
    {
        #region fields
        /// <summary>
        /// Raw template categories from the last load, kept after they have been converted into the
        /// two lists.
        /// </summary>
        private List<workflowTestTemplateCategory> _wfTemplateCategoryList;

        private List<WorkflowTest> _workFlowTests = new List<WorkflowTest>();
        private List<TestCategory> _testCategories = new List<TestCategory>();
        private string _fullFilename = string.Empty;
        private SharedConfigSettings _sharedConfigs;


        // Dependencies....
        private static log4net.ILog _Logger = log4net.LogManager.GetLogger(typeof(TestManager).Name);
        #endregion fields

        #region properties
        public List<WorkflowTest> WorkFlowTests
        {
            get { return _workFlowTests; }
            set { _workFlowTests = value; }
        }

        public List<TestCategory> TestCategories
        {
            get { return _testCategories; }
            set { _testCategories = value; }
        }

        public string FullFilename
        {
            get { return _fullFilename; }
            set { _fullFilename = value; }
        }
        #endregion

        #region constructors
        public TestManager(SharedConfigSettings sharedConfigs)
        {
            _sharedConfigs = sharedConfigs;                        
        }
        #endregion constructors

        #region methods
        public void Refresh()
        {
            LoadDataEx(true);
        }

        public void LoadDataEx(bool RefreshCache = false)
        {
            string outInfo = 
                "Class " + new StackTrace().GetFrame(0).GetMethod().ReflectedType.Name + 
                " Method " + new StackTrace().GetFrame(0).GetMethod().Name + 
                " called.";
            _Logger.Info(outInfo);

            try
            {
                // RefreshCache is passed through unchanged; DeviceServiceHelper decides what it
                // does.
                _wfTemplateCategoryList = DeviceServiceHelper.ListWorkFlowTestTemplates(_sharedConfigs, RefreshCache);

                // A null or empty response leaves both lists as they were and only logs a warning,
                // so the previous catalogue stays in use.
                if (_wfTemplateCategoryList != null && _wfTemplateCategoryList.Count > 0)
                {
                    // Both lists are cleared before refilling, so a reload does not keep tests
                    // from an earlier load.
                    WorkFlowTests.Clear();
                    TestCategories.Clear();

                    foreach (workflowTestTemplateCategory wfTestCategory in _wfTemplateCategoryList)
                    {
                        TestCategory tc = new TestCategory(wfTestCategory.categoryName, wfTestCategory.displayOrder);
                        TestCategories.Add(tc);

                        foreach (workflowTestTemplate wfTest in wfTestCategory.workflowTestTemplates)
                        {
                            // The same WorkflowTest instance goes into both lists, so a change
                            // made through one list shows in the other.
                            WorkflowTest workflowTest = new WorkflowTest(wfTest.masterId, wfTest.testName, wfTest.displayOrder, tc);
                            WorkFlowTests.Add(workflowTest);
                            tc.WorkflowTestList.Add(workflowTest);
                        }
                    }
                }
                else
                {
                    outInfo = "Unable to retrieve a list of WorkFlow Test Templates from Rev360.";
                    _Logger.Warn(outInfo);
                }
            }
            catch (Exception ex)
            {
                outInfo = "Source " + ex.Source + "-Message " + ex.Message;
                _Logger.Error(outInfo);
                throw ex;
            }
        }

        public WorkflowTest GetWorkflowTestbyId(long masterId)
        {
            // Returns the first test with that master id, or null when none matches; e.g. id 42
            // before any load gives null, because the list starts empty.
            return WorkFlowTests.FirstOrDefault(wft => wft.MasterId == masterId);
        }
        #endregion methods
    }
}
