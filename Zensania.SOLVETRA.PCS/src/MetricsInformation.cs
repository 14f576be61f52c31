using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace Zensania.SOLVETRA.PCS {

    /// <summary>
    /// Metrics information transation response class.
    /// </summary>
    [Serializable]
    public sealed class MetricsInformation : ISerializable {

        /// <summary>
        /// Event main action: Required metric information (Store Id, User Ent code etc...)
        /// </summary>
        public string MainAction { get; internal set; }

        /// <summary>
        /// Event action that occured: Required metric information ("Login Started, Logged" etc...) 
        /// </summary>
        public string Action { get; internal set; }

        /// <summary>
        /// Uniquely identify a transaction: Required metric information .
        /// </summary>
        public string TransactionId { get; internal set; }

        /// <summary>
        /// Uniquely identify a grouped transactions: Optional metric information.
        /// </summary>
        public string GroupId { get; internal set; }

        /// <summary>
        /// Data item: Any key-value pairs supported such as ErrorMessage, Url etc.. for error logging: etc...
        /// </summary>
        internal IDictionary<string, string> Data { get; set; }

        /// <summary>
        /// uniquely identify Transaction start time for performance
        /// </summary>
        internal ulong StartTime { get; set; }

        /// <summary>
        /// uniquely identify Transaction end time for performance
        /// </summary>
        internal ulong EndTime { get; set; }

        /// <summary>
        /// Default constructor for metrics info class initialize properties
        /// </summary>
        private MetricsInformation() {
            // Parameterless path used only by the deserialization constructor, so every field
            // starts from a known value before the keys found in the payload overwrite it.
            this.MainAction = string.Empty;
            this.Action = string.Empty;
            this.TransactionId = string.Empty;
            this.GroupId = null;
            // Data is never written by GetObjectData, so after a round trip it is always this
            // empty dictionary.
            this.Data = new Dictionary<string, string>(1);
            this.StartTime = 0;
            this.EndTime = 0;
        }

        /// <summary>
        /// Parameterized constructor for metrics information that will require parameters to be sent.
        /// </summary>
        /// <param name="mainAction">Transaction main action.</param>
        /// <param name="action">Action performed by transaction.</param>
        /// <param name="transactionId">Current transaction id.</param>
        /// <param name="groupId">Grouped transactions (optional).</param>
        public MetricsInformation(string mainAction, string action, string transactionId, string groupId = null) {

            // Empty strings are accepted for mainAction and action; only null is rejected.
            if (mainAction == null) throw new ArgumentNullException(nameof(mainAction));

            if (action == null) throw new ArgumentNullException(nameof(action));

            // TransactionId must be non-empty because Equals and GetHashCode key on it first.
            if (string.IsNullOrEmpty(transactionId)) throw new ArgumentNullException(nameof(transactionId));

            this.MainAction = mainAction;
            this.Action = action;
            this.TransactionId = transactionId;
            // Empty groupId is stored as null so that "" and null compare equal in Equals and hash
            // the same.
            this.GroupId = groupId == string.Empty ? null : groupId;
            this.Data = new Dictionary<string, string>(3);
        }

        /// <summary>
        /// Deserialize Json string to a MetricsInformation object.
        /// </summary>
        /// <param name="json">Json string.</param>
        /// <returns>MetricsInformation object.</returns>
        public static MetricsInformation Create(string json) {

            try {
                // Because the type implements ISerializable, Json.NET goes through the private
                // SerializationInfo constructor, so only the four string keys are read; Data,
                // StartTime and EndTime keep their defaults.
                return JsonConvert.DeserializeObject<MetricsInformation>(json);
            } catch (Exception) {
                // Any parse failure, including malformed or null input, yields null rather than an
                // exception; callers must check for null.
                return null;
            }
        }

        /// <summary>
        /// Serialize MetricsInfomation to a json string.
        /// </summary>
        /// <returns>Json string.</returns>
        public string ToJSON() {
            // Output holds only the keys added in GetObjectData: mainAction, action,
            // transactionId, groupId.
            return JsonConvert.SerializeObject(this);
        }

        #region Implement ISerializeable interface for intercepting serialize/deserialize operation.
        /// <summary>
        /// Constructor for deserialize operation.
        /// </summary>
        /// <param name="info">Serialize data.</param>
        /// <param name="context">Serialized context.</param>
        private MetricsInformation(SerializationInfo info, StreamingContext context) : this() {

            // GetValue will return argument value but NOT a default value if input param not string type.
            // To avoid a serialize object has any changes, need to verify the passing value.
            if (HasSerializationInfo(info, "mainAction"))
                this.MainAction = (string)info.GetValue("mainAction", typeof(string));

            // A missing key leaves the string.Empty default instead of null, so a partial payload
            // still has non-null required fields.
            if (HasSerializationInfo(info, "action"))
                this.Action = (string)info.GetValue("action", typeof(string));

            // Unlike the public constructor, no non-empty check is made here, so a deserialized
            // TransactionId may be empty.
            if (HasSerializationInfo(info, "transactionId"))
                this.TransactionId = (string)info.GetValue("transactionId", typeof(string));

            // A missing groupId stays null, matching the public constructor's default.
            if (HasSerializationInfo(info, "groupId"))
                this.GroupId = (string)info.GetValue("groupId", typeof(string));
        }

        /// <summary>
        /// Override ISerializeable interface for tracking serialize operation.
        /// </summary>
        /// <param name="info">Serialize data.</param>
        /// <param name="context">Serialized context.</param>
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context) {
            // These key names must match the ones looked up in the deserialization constructor
            // exactly, including case.
            info.AddValue("mainAction", this.MainAction);
            info.AddValue("action", this.Action);
            info.AddValue("transactionId", this.TransactionId);
            info.AddValue("groupId", this.GroupId);
        }

        /// <summary>
        /// Helper method for lookup property key before GetValue.
        /// </summary>
        /// <param name="info">Serialize data.</param>
        /// <param name="propertyKey">property name.</param>
        /// <returns>True, property's found, otherwise false.</returns>
        private static bool HasSerializationInfo(SerializationInfo info, string propertyKey) {
            // Linear scan per key; SerializationInfo has no lookup that returns false instead of
            // throwing for a missing name.
            SerializationInfoEnumerator infoEnumerator = info.GetEnumerator();

            while (infoEnumerator.MoveNext()) {
                if (infoEnumerator.Current.Name == propertyKey) {
                    return true;
                }
            }
            return false;
        }
        #endregion Implement ISerializeable interface for intercepting serialize/deserialize operation.

        /// <summary>
        /// Compare instance of objects to this current metrics information object.
        /// </summary>
        /// <param name="obj">Object instance.</param>
        /// <returns>True, if metrics info matchs, otherwise no.</returns>
        public override bool Equals(object obj) {
            if (obj == null) return false;

            if (ReferenceEquals(this, obj)) return true;

            return obj is MetricsInformation && Equals((MetricsInformation)obj);
        }

        /// <summary>
        /// Verify if object is an instance of MetricsInformation
        /// </summary>
        /// <param name="other">metrics info object</param>
        /// <returns>True, if equals, otherwise false.</returns>
        private bool Equals(MetricsInformation other) {
            // Data, StartTime and EndTime are deliberately left out, so two events differing only
            // in Data are equal.
            return string.Equals(this.TransactionId, other.TransactionId) && string.Equals(this.GroupId, other.GroupId)
                && string.Equals(this.MainAction, other.MainAction) && string.Equals(this.Action, other.Action);
        }

        /// <summary>
        /// Override GetHashCode method.
        /// </summary>
        /// <returns>integer value.</returns>
        public override int GetHashCode() {
            // Combines the same four fields as Equals, so equal objects always hash alike; null
            // fields contribute 0.
            return ((((((this.TransactionId != null ? this.TransactionId.GetHashCode() : 0) * 397)
                ^ (this.GroupId != null ? this.GroupId.GetHashCode() : 0)) * 397)
                ^ (this.MainAction != null ? this.MainAction.GetHashCode() : 0)) * 397)
                ^ (this.Action != null ? this.Action.GetHashCode() : 0);
        }

        /// <summary>
        /// Override ToString method.
        /// </summary>
        /// <returns>String of metrics info.</returns>
        public override string ToString() {
            return string.Format("MainAction: {0} Action: {1} TransactionId: {2} GroupId: {3}",
                this.MainAction, this.Action, this.TransactionId, this.GroupId);
        }
    }
}
