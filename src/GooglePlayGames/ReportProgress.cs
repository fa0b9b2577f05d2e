/*
 * Signature for reporting a double progress value against an ID, answered through a bool callback.
 */
using System;


namespace GooglePlayGames
{
    internal delegate void ReportProgress(string id, double progress, Action<bool> callback);
}
