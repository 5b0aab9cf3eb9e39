using EvtaTix.Utilities;

/* Replacement class for deleted EditorUtils, enough functionality to give same experience in editor in terms of
 * initiating actions, but bypasses some delays */
public class EditorUtils
{
    /// <summary>
    /// Success is zero and each failure has its own negative code.
    /// </summary>
    public enum BuildErrorType
    {
        NoError = 0,

        AssetUploadFail = -1,

        EconomyTestFail = -2,

        UnityBuildFail = -3,

        LanguageUpdateFail = -4,

        UploadGameAssetsTimeout = -5,

        EventsUnitTestFail = -6,

        AssetBundleBuildFail = -7,
    }
    /// <summary>
    /// Replacement for removed function from EditorUtils.cs
    /// Used to enforce that build was done before sending it out.
    /// Returns without any error since nothing needs to happen in terms of error for the editor since reimport of
    /// translations and reupload of assetbundle is not necessary there.
    /// </summary>
    /// <param name="errorType"></param>
    public static void FinishBuild(BuildErrorType errorType)
    {
        // Success is silent. Any other value is logged by name, or by number if it is not a
        // defined member.
        if (errorType == BuildErrorType.NoError)
            return;
        else
        {
            DebugLog.LogError($"Build failed for reason: {errorType}");
        }
    }
}
