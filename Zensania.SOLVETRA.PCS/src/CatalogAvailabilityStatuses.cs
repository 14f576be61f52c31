namespace Zensania.SOLVETRA.PCS
{
  /// <summary>
  /// Represents the different catalog availability statut
  /// </summary>
  public enum CatalogAvailabilityStatuses
  {
    /// <summary>
    /// None
    /// </summary>
    None = 8106,

    /// <summary>
    /// Reviewing
    /// </summary>
    Reviewing = 8002,

    /// <summary>
    /// Activated
    /// </summary>
    Activated = 8107,

    /// <summary>
    /// Deactivated
    /// </summary>
    Deactivated = 8108,

    /// <summary>
    /// Discontinued
    /// </summary>
    Discontinued = 8109,

    /// <summary>
    /// Developing
    /// </summary>
    Developing = 8122,

    /// <summary>
    /// In Validation
    /// </summary>
    InValidation = 8124
  }
}
