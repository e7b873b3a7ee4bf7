/*
 * Defines the data objects nested inside the device messages: the session returned by
 * authenticate, encounter summaries, workflow test templates grouped into categories, a file
 * attachment and an exception payload. Each class is a plain XmlSerializer type in the service
 * namespace. Its properties only read and write a private backing field, so nothing here validates
 * or converts values, and each property's Order fixes its element position.
 * workflowTestTemplateCategory holds an array of workflowTestTemplate, which is how
 * getWorkflowTestTemplates returns a two-level list.
 */
namespace RENVAREX.EvveTix.BridgeShared.DeviceServiceReference {
    using System;
    
    
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://ws.device.ixberio.com")]
    public partial class WebServiceException {
        
        private string messageField;
        
        /// <summary>
        /// The type's only element. A null message is left out of the XML rather than written as an
        /// empty element.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string message {
            get { return this.messageField; }
            set { this.messageField = value; }
        }
    }
    
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://ws.device.ixberio.com")]
    public partial class encounterBasic {
        
        private long encounterIdField;
        
        private string patientFirstNameField;
        
        private string patientLastNameField;
        
        /// <summary>
        /// A long, the same type as saveEncounterFile.encounterId in the request messages, so a
        /// value read here fits that field without conversion.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public long encounterId {
            get { return this.encounterIdField; }
            set { this.encounterIdField = value; }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string patientFirstName {
            get { return this.patientFirstNameField; }
            set { this.patientFirstNameField = value; }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string patientLastName {
            get { return this.patientLastNameField; }
            set { this.patientLastNameField = value; }
        }
    }
    
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://ws.device.ixberio.com")]
    public partial class deviceSession {
        
        private long userIdField;
        
        private string userFirstNameField;
        
        private string userLastNameField;
        
        private int idleTimeoutField;
        
        /// <summary>
        /// Value-type members such as userId and idleTimeout read as 0 when the reply omits their
        /// elements, because the backing fields keep their default.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public long userId {
            get { return this.userIdField; }
            set { this.userIdField = value; }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string userFirstName {
            get { return this.userFirstNameField; }
            set { this.userFirstNameField = value; }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string userLastName {
            get { return this.userLastNameField; }
            set { this.userLastNameField = value; }
        }
        
        /// <summary>
        /// An int whose unit is not stated by this type; the value is stored exactly as the service
        /// sends it.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public int idleTimeout {
            get { return this.idleTimeoutField; }
            set { this.idleTimeoutField = value; }
        }
    }
    
    // Named after the service's own type; the @ keeps the name usable where newer C# reserves it.
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://ws.device.ixberio.com")]
    public partial class @file {
        
        private string fileNameField;
        
        private string commentField;
        
        private byte[] dataField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string fileName {
            get { return this.fileNameField; }
            set { this.fileNameField = value; }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string comment {
            get { return this.commentField; }
            set { this.commentField = value; }
        }
        
        /// <summary>
        /// Serialized as base64 text, which grows the payload by about a third. Every 3 bytes
        /// become 4 characters, so 1,000,000 bytes take 1,333,336 characters. A null array writes
        /// no data element.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary", Order=2)]
        public byte[] data {
            get { return this.dataField; }
            set { this.dataField = value; }
        }
    }
    
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://ws.device.ixberio.com")]
    public partial class workflowTestTemplateCategory {
        
        private string categoryNameField;
        
        private int displayOrderField;
        
        private workflowTestTemplate[] workflowTestTemplatesField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string categoryName {
            get { return this.categoryNameField; }
            set { this.categoryNameField = value; }
        }
        
        /// <summary>
        /// Only carried, never applied: the array keeps the element order of the XML, and nothing
        /// in this type sorts by displayOrder.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public int displayOrder {
            get { return this.displayOrderField; }
            set { this.displayOrderField = value; }
        }
        
        /// <summary>
        /// Unwrapped like the reply arrays: each template is its own workflowTestTemplates element
        /// directly inside the category element.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("workflowTestTemplates", Order=2)]
        public workflowTestTemplate[] workflowTestTemplates {
            get { return this.workflowTestTemplatesField; }
            set { this.workflowTestTemplatesField = value; }
        }
    }
    
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://ws.device.ixberio.com")]
    public partial class workflowTestTemplate {
        
        private long masterIdField;
        
        private string testNameField;
        
        private int displayOrderField;
        
        /// <summary>
        /// A long, while saveEncounterFile.masterTestId is an int, so passing this value there
        /// needs a narrowing cast.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public long masterId {
            get { return this.masterIdField; }
            set { this.masterIdField = value; }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string testName {
            get { return this.testNameField; }
            set { this.testNameField = value; }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public int displayOrder {
            get { return this.displayOrderField; }
            set { this.displayOrderField = value; }
        }
    }
}
