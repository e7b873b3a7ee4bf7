/*
 * Describes one step of file handling as a typed, ordered, named action with optional string
 * key-value parameters. It also groups such steps in a collection that raises change notifications
 * when items are added or removed.
 */
using System;
using System.Collections.Generic;

using Newtonsoft.Json;
using log4net;

namespace RENVAREX.EvveTix.BridgeShared.DorriTor
{
    /// <summary>
    /// Values after UNKNOWN are numbered implicitly, so MOVE is 1, RENAME is 2 and DELETE is 3. An
    /// instance made with the parameterless constructor starts as UNKNOWN.
    /// </summary>
    public enum ActionType {UNKNOWN = 0, MOVE, RENAME, DELETE};

    [Serializable()]
    public class ProcessingAction
    {
        private string _name = string.Empty;
        private ActionType _actionType;
        private int _sequence;
        /// <summary>
        /// This stays null unless the four-argument constructor or the setter supplies a
        /// dictionary, so readers must check for null before looking up keys.
        /// </summary>
        private Dictionary<string,string> _parameters;

        public ActionType ActionType
        {
            get { return _actionType; }
            set { _actionType = value; }
        }
        public int Sequence
        {
            get { return _sequence; }
            set { _sequence = value; }
        }
        public string Name {
            get { return _name; }
            set { _name = value; }
        }
        public Dictionary<string,string> Parameters
        {
            get { return _parameters; }
            set { _parameters = value; }
        }

        public ProcessingAction()
        {

        }

        public ProcessingAction(ActionType actionType, int sequence, string name)
        {
            this.ActionType = actionType;
            this.Sequence = sequence;
            this.Name = name;
        }

        public ProcessingAction(ActionType actionType, int sequence, string name, Dictionary<string, string> parameters)
        {
            this.ActionType = actionType;
            this.Sequence = sequence;
            this.Name = name;
            this.Parameters = parameters;
        }
    }

    [Serializable()]
    public class ProcessingActionCollection:System.Collections.ObjectModel.ObservableCollection<ProcessingAction>
    {
        public ProcessingActionCollection() : base()
        {

        }
    }
}
