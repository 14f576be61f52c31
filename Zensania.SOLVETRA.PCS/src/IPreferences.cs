using System.Collections.Generic;

namespace Zensania.SOLVETRA.PCS
{
    /// <summary>
    /// User preference operations are asynchronous. Each returns an action identifier, and the
    /// result arrives through the matching Created, Deleted, Gotten or Updated event. Gotten uses a
    /// value handler while the other three share PreferenceHandler. For GetUserPreferences, a null
    /// type matches every type, and tags narrow the search to preferences carrying all of the
    /// listed tags. With neither a type nor tags set, the search covers only the current user's
    /// preferences. UpdateUserPreference takes the type, tags and value together with the
    /// identifier.
    /// </summary>
    public interface IPreferences
    {
        /// <summary>
        /// Occurs when PCS has created a user preference.
        /// </summary>
        event PCSEvents.PreferenceHandler PreferenceCreated;

        /// <summary>
        /// Occurs when PCS has deleted a user preference.
        /// </summary>
        event PCSEvents.PreferenceHandler PreferenceDeleted;

        /// <summary>
        /// Occurs when PCS has got a user preference.
        /// </summary>
        event PCSEvents.PreferenceValueHandler PreferenceGotten;

        /// <summary>
        /// Occurs when PCS has updated a user preference.
        /// </summary>
        event PCSEvents.PreferenceHandler PreferenceUpdated;

        /// <summary>
        /// Creates a user preference.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="tags">The tags.</param>
        /// <param name="jsonValue">The value.</param>
        /// <param name="metricsInfo">The metrics information.</param>
        /// <returns>The corresponding action identifier.</returns>
        uint CreateUserPreference(string type, IList<string> tags, string jsonValue, MetricsInformation metricsInfo = null);

        /// <summary>
        /// Deletes a user preference.
        /// </summary>
        /// <param name="id">The preference identifier.</param>
        /// <param name="metricsInfo">The metrics information.</param>
        /// <returns>The corresponding action identifier.</returns>
        uint DeleteUserPreference(string id, MetricsInformation metricsInfo = null);

        /// <summary>
        /// Gets a user preference.
        /// </summary>
        /// <param name="id">The preference identifier.</param>
        /// <param name="metricsInfo">The metrics information.</param>
        /// <returns>The corresponding action identifier.</returns>
        uint GetUserPreference(string id, MetricsInformation metricsInfo = null);

        /// <summary>
        /// Gets all the user preferences based on the predefined parameters.
        /// </summary>
        /// <param name="type">The preference type. Used as value 'null' works like a wildcard ('*')</param>
        /// <param name="tags">The tags. Only preferences who matches all the tags of the list are returned.</param>
        /// <param name="metricsInfo">The metrics information.</param>
        /// <returns>The corresponding action identifier.</returns>
        /// <remarks>If neither type nor tags are set, a global search is done (you only get your preferences).</remarks>
        uint GetUserPreferences(string type = null, IList<string> tags = null, MetricsInformation metricsInfo = null);

        /// <summary>
        /// Modifies a user preference.
        /// </summary>
        /// <param name="id">The preference identifier.</param>
        /// <param name="type">The preference type.</param>
        /// <param name="tags">The tags.</param>
        /// <param name="jsonValue">The value.</param>
        /// <param name="metricsInfo">The metrics information.</param>
        /// <returns>The corresponding action identifier.</returns>
        uint UpdateUserPreference(string id, string type, IList<string> tags, string jsonValue, MetricsInformation metricsInfo = null);
    }
}
