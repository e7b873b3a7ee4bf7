// Stand-in for the EHR server's "bridge" and "device" SOAP web services: the data they answer from
// (read from a JSON file) and one method per operation that the 007 proxies call.
// Unknown ids and wrong passwords get an empty response wrapper or a fault, as the real service does.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Newtonsoft.Json;

namespace EhrServiceStub
{
    /// <summary>An error the service reports to the caller as a SOAP fault.</summary>
    public class ServiceFault : Exception
    {
        public ServiceFault(string message) : base(message) { }
    }

    public class Patient
    {
        public long patientId;
        public string firstName, middleName, lastName, suffix, dob, gender;
    }

    public class Encounter
    {
        public long encounterId, patientId, locationId;
        // Any date/time DateTime.Parse reads (invariant culture); a time alone ("09:30:00") means today.
        public string startDate;
        public bool inProgressToday;
    }

    public class Token
    {
        public string token;
        public long patientId;
        public long? encounterId;
    }

    public class User
    {
        public string username, password, firstName, lastName;
        public long userId;
        public int idleTimeout;
    }

    public class Template
    {
        public long masterId;
        public string testName;
        public int displayOrder;
    }

    public class TemplateCategory
    {
        public string categoryName;
        public int displayOrder;
        public List<Template> templates = new List<Template>();
    }

    public class EhrData
    {
        public List<Patient> patients = new List<Patient>();
        public List<Encounter> encounters = new List<Encounter>();
        public List<Token> tokens = new List<Token>();
        public List<User> users = new List<User>();
        public List<TemplateCategory> templateCategories = new List<TemplateCategory>();

        public static EhrData Load(string path)
        {
            // Dates stay strings as written in the file; they are parsed when answered.
            return JsonConvert.DeserializeObject<EhrData>(File.ReadAllText(path),
                new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });
        }
    }

    public class EhrServices
    {
        public static readonly XNamespace BridgeNs = "http://ws.bridge.ixberio.com";
        public static readonly XNamespace DeviceNs = "http://ws.device.ixberio.com";
        private const string DATE_TIME_FORMAT = "yyyy-MM-ddTHH:mm:ss";

        private readonly EhrData _data;
        private readonly string _uploadFolder;

        public EhrServices(EhrData data, string uploadFolder)
        {
            _data = data;
            _uploadFolder = uploadFolder;
        }

        /// <summary>Answers one operation; returns the response wrapper element for the SOAP Body.</summary>
        public XElement Dispatch(XNamespace ns, XElement op)
        {
            string name = op.Name.LocalName;
            if (ns == BridgeNs)
            {
                switch (name)
                {
                    case "getServerTime": return GetServerTime(ns);
                    case "findPatientById": return FindPatientById(Child(op, "request"));
                    case "findEncounterById": return FindEncounterById(Child(op, "request"));
                    case "searchToken": return SearchToken(Text(op, "token"));
                }
            }
            else
            {
                switch (name)
                {
                    case "getServerTime": return GetServerTime(ns);
                    case "searchTodaysInProgressEncounters": return SearchTodaysInProgressEncounters(Long(op, "locationId"));
                    case "saveEncounterFile": return SaveEncounterFile(Long(op, "encounterId"), Child(op, "file"));
                    case "authenticate": return Authenticate(Text(op, "username"), Text(op, "password"));
                    case "getWorkflowTestTemplates": return GetWorkflowTestTemplates();
                }
            }
            throw new ServiceFault("Unknown operation " + name);
        }

        private XElement GetServerTime(XNamespace ns)
        {
            return new XElement(ns + "getServerTimeResponse",
                new XElement(ns + "currentServerTime", DateTime.Now.ToString(DATE_TIME_FORMAT, CultureInfo.InvariantCulture)));
        }

        private XElement FindPatientById(XElement request)
        {
            XNamespace ns = BridgeNs;
            XElement response = new XElement(ns + "findPatientByIdResponse");
            long patientId = Long(request, "patientId");
            Patient p = _data.patients.FirstOrDefault(x => x.patientId == patientId);
            if (p != null)
                response.Add(new XElement(ns + "patient",
                    new XElement(ns + "patientId", p.patientId),
                    new XElement(ns + "firstName", p.firstName ?? ""),
                    new XElement(ns + "middleName", p.middleName ?? ""),
                    new XElement(ns + "lastName", p.lastName ?? ""),
                    new XElement(ns + "suffix", p.suffix ?? ""),
                    new XElement(ns + "dob", p.dob ?? ""),
                    new XElement(ns + "gender", p.gender ?? "")));
            return response;
        }

        private XElement FindEncounterById(XElement request)
        {
            XNamespace ns = BridgeNs;
            XElement response = new XElement(ns + "findEncounterByIdResponse");
            long encounterId = Long(request, "encounterId");
            Encounter e = _data.encounters.FirstOrDefault(x => x.encounterId == encounterId);
            if (e != null)
                response.Add(new XElement(ns + "encounter",
                    new XElement(ns + "encounterId", e.encounterId),
                    new XElement(ns + "patientId", e.patientId),
                    new XElement(ns + "startDate", DateTime.Parse(e.startDate, CultureInfo.InvariantCulture)
                        .ToString(DATE_TIME_FORMAT, CultureInfo.InvariantCulture))));
            return response;
        }

        private XElement SearchToken(string token)
        {
            XNamespace ns = BridgeNs;
            Token t = _data.tokens.FirstOrDefault(x => x.token == token);
            if (t == null)
                throw new ServiceFault("Token not found");
            XElement response = new XElement(ns + "searchTokenResponse", new XElement(ns + "patientId", t.patientId));
            if (t.encounterId.HasValue)
                response.Add(new XElement(ns + "encounterId", t.encounterId.Value));
            return response;
        }

        private XElement SearchTodaysInProgressEncounters(long locationId)
        {
            XNamespace ns = DeviceNs;
            XElement response = new XElement(ns + "searchTodaysInProgressEncountersResponse");
            foreach (Encounter e in _data.encounters.Where(x => x.locationId == locationId && x.inProgressToday))
            {
                Patient p = _data.patients.FirstOrDefault(x => x.patientId == e.patientId);
                response.Add(new XElement(ns + "encounterList",
                    new XElement(ns + "encounterId", e.encounterId),
                    new XElement(ns + "patientFirstName", p == null ? "" : p.firstName ?? ""),
                    new XElement(ns + "patientLastName", p == null ? "" : p.lastName ?? "")));
            }
            return response;
        }

        private XElement SaveEncounterFile(long encounterId, XElement file)
        {
            XNamespace ns = DeviceNs;
            if (!_data.encounters.Any(x => x.encounterId == encounterId))
                throw new ServiceFault("Encounter " + encounterId + " not found");
            // Only the name part is used, so an upload always lands inside the upload folder.
            string fileName = Path.GetFileName(Text(file, "fileName"));
            byte[] bytes = Convert.FromBase64String(Text(file, "data"));
            Directory.CreateDirectory(_uploadFolder);
            File.WriteAllBytes(Path.Combine(_uploadFolder, fileName), bytes);
            return new XElement(ns + "saveEncounterFileResponse", new XElement(ns + "result", "SUCCESS"));
        }

        private XElement Authenticate(string username, string password)
        {
            XNamespace ns = DeviceNs;
            XElement response = new XElement(ns + "authenticateResponse");
            User u = _data.users.FirstOrDefault(x => x.username == username && x.password == password);
            if (u != null)
                response.Add(new XElement(ns + "deviceSession",
                    new XElement(ns + "userId", u.userId),
                    new XElement(ns + "userFirstName", u.firstName ?? ""),
                    new XElement(ns + "userLastName", u.lastName ?? ""),
                    new XElement(ns + "idleTimeout", u.idleTimeout)));
            return response;
        }

        private XElement GetWorkflowTestTemplates()
        {
            XNamespace ns = DeviceNs;
            XElement response = new XElement(ns + "getWorkflowTestTemplatesResponse");
            foreach (TemplateCategory c in _data.templateCategories)
                response.Add(new XElement(ns + "workflowTestTemplates",
                    new XElement(ns + "categoryName", c.categoryName ?? ""),
                    new XElement(ns + "displayOrder", c.displayOrder),
                    c.templates.Select(t => new XElement(ns + "workflowTestTemplates",
                        new XElement(ns + "masterId", t.masterId),
                        new XElement(ns + "testName", t.testName ?? ""),
                        new XElement(ns + "displayOrder", t.displayOrder)))));
            return response;
        }

        // Request children are matched on local name; a missing one is a fault, as a bad request is.
        private static XElement Child(XElement parent, string name)
        {
            XElement child = parent == null ? null : parent.Elements().FirstOrDefault(x => x.Name.LocalName == name);
            if (child == null)
                throw new ServiceFault("Missing element " + name);
            return child;
        }

        private static string Text(XElement parent, string name)
        {
            return Child(parent, name).Value;
        }

        private static long Long(XElement parent, string name)
        {
            return XmlConvert.ToInt64(Text(parent, name).Trim());
        }
    }
}
