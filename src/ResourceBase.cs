using System;
using System.Collections.Generic;

namespace lorrevia.com.Bridge.Common {
    /// <summary>
    /// Base class of callers' resource classes.
    /// </summary>
    public abstract class ResourceBase {
        /// <summary>
        /// The assembly names of the type and of each base class below ResourceBase, each once,
        /// the type's own first: the names EventLogWriter(Assembly) writes under.
        /// </summary>
        public static string[] GetEventSources(Type inResourceType) {
            var aEventSources = new List<string>();
            for (Type aType = inResourceType; aType != null && aType != typeof(ResourceBase); aType = aType.BaseType) {
                string aEventSource = aType.Assembly.GetName().Name;
                if (!aEventSources.Contains(aEventSource)) aEventSources.Add(aEventSource);
            }
            return aEventSources.ToArray();
        }
    }
}
