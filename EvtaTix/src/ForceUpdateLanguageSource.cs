using UnityEngine;

/// <summary>
/// This should be unused, but forces the language source to update in the build script.
/// </summary>
public class ForceUpdateLanguageSource : MonoBehaviour
{
}
