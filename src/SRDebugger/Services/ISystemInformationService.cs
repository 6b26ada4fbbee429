/*
 * Declares a system information source grouped by category name. Each ISystemInfo entry carries a
 * title, a value and an IsPrivate flag, and CreateReport returns a two-level string-keyed
 * dictionary, with includePrivate defaulting to false.
 */
using JetBrains.Annotations;
using System.Collections.Generic;

namespace SRDebugger.Services
{
    public interface ISystemInfo
    {
        string Title { get; }

        object Value { get; }

        bool IsPrivate { get; }
    }
    
    public interface ISystemInformationService
    {
        IEnumerable<string> GetCategories();

        IList<ISystemInfo> GetInfo([NotNull] string category);

        Dictionary<string, Dictionary<string, object>> CreateReport(bool includePrivate = false);
    }
}
