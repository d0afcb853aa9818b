/*
 * The result of a load: success (0), notFound or error.
 */
using System;

namespace DB.Progress
{
    public enum LoadingResult
    {
        success,
        notFound,
        error
    }
}
