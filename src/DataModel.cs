using UnityEngine;

/// <summary>
/// Adds nothing to MinotiaModel; serves as the concrete model type.
/// </summary>
public class DataModel : MinotiaModel
{

}
