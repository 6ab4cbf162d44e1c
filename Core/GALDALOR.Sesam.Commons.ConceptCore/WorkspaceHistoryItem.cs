/*
 * Records one history entry for a workspace: when it was made, by which user, on which machine,
 * under which application version and with what comment. Initialize fills all five values from the
 * current environment. Each property is serialized as a data member, marked read-only for display
 * and scriptable, and its setter goes through the base SetValue.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using GALDALOR.Commons.ModelCore;
using GALDALOR.Sesam.Commons.ApplicationCore;

namespace GALDALOR.Sesam.Commons.ConceptCore
{
    [DataContract]
    public class WorkspaceHistoryItem : WorkspaceObject
    {
        private DateTime time;
        private string user;
        private string machine;
        private string version;
        private string comment;

        internal void Initialize(string c)
        {
            // DateTime.Now gives the local time of the machine that made the entry, not UTC.
            Time = DateTime.Now;
            User = Environment.UserName;
            Machine = Environment.MachineName;
            // Stored as the full version string, unlike the user folders in WorkspaceHelper, which
            // use only major and minor.
            Version = ApplicationUtilities.GetApplicationVersion().ToString(); 
            Comment = c;
        }

        [DataMember]
        [ReadOnly(true)]
        [Scriptable(true)]
        public DateTime Time
        {
            get
            {
                return time;
            }
            set
            {
                SetValue(ref time, value, PropertyChangedFlags.None);
            }
        }

        [DataMember]
        [ReadOnly(true)]
        [Scriptable(true)]
        public string User
        {
            get
            {
                return user;
            }
            set
            {
                SetValue(ref user, value, PropertyChangedFlags.None);
            }
        }

        [DataMember]
        [ReadOnly(true)]
        [Scriptable(true)]
        public string Machine
        {
            get
            {
                return machine;
            }
            set
            {
                SetValue(ref machine, value, PropertyChangedFlags.None);
            }
        }

        [DataMember]
        [ReadOnly(true)]
        [Scriptable(true)]
        public string Version
        {
            get
            {
                return version;
            }
            set
            {
                SetValue(ref version, value, PropertyChangedFlags.None);
            }
        }

        [DataMember]
        [ReadOnly(true)]
        [Scriptable(true)]
        public string Comment
        {
            get
            {
                return comment;
            }
            set
            {
                SetValue(ref comment, value, PropertyChangedFlags.None);
            }
        }
    }
}
