/*
 * A delegate that reports a double progress for a string id and passes a bool to its callback.
 */
using System;

namespace GooglePlayGames
{
    internal delegate void ReportProgress(string id, double progress, Action<bool> callback);
}
