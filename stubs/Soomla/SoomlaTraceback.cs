// Stand-in for SOOMLA Traceback: starting it records the app key and registers every native
// integration found in the loaded assemblies (each through its static Instance, as the SDK
// reaches them). No reports are sent.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using UnityEngine;

namespace Soomla.Traceback
{
    /// <summary>Base of the per-network integrations (such as AdMob) that Traceback registers.</summary>
    public abstract class NativeTracebackIntegration
    {
        protected NativeTracebackIntegration()
        {
        }

        public abstract string GetIntegrationName();

        public abstract string GetIntegrationDisplayName();

        public abstract string GetIntegrationVersion();

        public abstract string[] GetDependencies();

        public abstract string GetiOSClassName();

        public abstract string GetAndroidClassName();
    }

    public static class SoomlaTraceback
    {
        private static readonly List<NativeTracebackIntegration> integrations = new List<NativeTracebackIntegration>();

        /// <summary>The app key given at start; null before.</summary>
        public static string AppKey { get; private set; }

        /// <summary>Whether InitializeWithAutoUserId has run.</summary>
        public static bool IsInitialized { get; private set; }

        /// <summary>The integrations registered at start, ordered by name (for tests).</summary>
        public static IReadOnlyList<NativeTracebackIntegration> Integrations
        {
            get { return integrations.AsReadOnly(); }
        }

        public static void InitializeWithAutoUserId(string appKey)
        {
            AppKey = appKey;
            IsInitialized = true;

            foreach (NativeTracebackIntegration integration in FindIntegrations())
            {
                if (!integrations.Contains(integration))
                {
                    integrations.Add(integration);
                }
            }
            integrations.Sort((a, b) => string.CompareOrdinal(a.GetIntegrationName(), b.GetIntegrationName()));

            StringBuilder line = new StringBuilder("[Traceback] started with key " + appKey + "; integrations: ");
            if (integrations.Count == 0)
            {
                line.Append("none");
            }
            for (int i = 0; i < integrations.Count; i++)
            {
                NativeTracebackIntegration integration = integrations[i];
                if (i > 0) line.Append(", ");
                line.Append(integration.GetIntegrationName()).Append(' ')
                    .Append(integration.GetIntegrationVersion())
                    .Append(" (").Append(integration.GetIntegrationDisplayName()).Append(')');
            }
            Debug.Log(line.ToString());
        }


        // Each non-abstract subclass is reached through its own static Instance property, public
        // or not; a subclass without one is skipped.
        private static List<NativeTracebackIntegration> FindIntegrations()
        {
            List<NativeTracebackIntegration> found = new List<NativeTracebackIntegration>();
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (!MayHoldIntegrations(assembly))
                {
                    continue;
                }

                foreach (Type type in LoadableTypes(assembly))
                {
                    if (type.IsAbstract || type.ContainsGenericParameters || !typeof(NativeTracebackIntegration).IsAssignableFrom(type))
                    {
                        continue;
                    }

                    PropertyInfo property = type.GetProperty("Instance",
                        BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                    if (property == null || property.GetIndexParameters().Length != 0)
                    {
                        continue;
                    }

                    NativeTracebackIntegration integration = property.GetValue(null) as NativeTracebackIntegration;
                    if (integration != null)
                    {
                        found.Add(integration);
                    }
                }
            }
            return found;
        }

        // Only this assembly and those built against it can declare a subclass.
        private static bool MayHoldIntegrations(Assembly assembly)
        {
            Assembly own = typeof(NativeTracebackIntegration).Assembly;
            if (assembly == own)
            {
                return true;
            }
            if (assembly.IsDynamic)
            {
                return false;
            }

            string ownName = own.GetName().Name;
            foreach (AssemblyName reference in assembly.GetReferencedAssemblies())
            {
                if (reference.Name == ownName)
                {
                    return true;
                }
            }
            return false;
        }

        private static Type[] LoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                List<Type> types = new List<Type>();
                foreach (Type type in e.Types)
                {
                    if (type != null) types.Add(type);
                }
                return types.ToArray();
            }
        }
    }
}
