/*
 * Returns the trimmed text of the SVN_Revision resource, loading it on first use and caching it.
 * While the result is empty, the load is retried on each call.
 */
using UnityEngine;

public static class SVNRevision
{
    private static string revision = string.Empty;

    public static string GetRevision()
    {
        if (revision == string.Empty)
        {
            TextAsset textAsset = Resources.Load("SVN_Revision") as TextAsset;
            if (textAsset != null)
            {
                revision = textAsset.text.Trim();
            }
        }
        return revision;
    }
}
