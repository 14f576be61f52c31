using System;
using System.Reflection;

namespace Fusion.Scripting
{
    /// <summary>
    /// The kinds of script entry point, each marked in a script by its attribute.
    /// </summary>
    public enum essEntryPoint
    {
        essMain,
        essReportSection,
        essModifier,
        essInfobar,
        essOpenCreateRoom,
        essClosingRoom,
        essDuplicateRoom,
        essGenerateOrder,
        essReportBackgroundSafe
    }

    internal partial class ScriptManager
    {
        /// <summary>
        /// Loads a script assembly from its file; null when it can't be loaded.
        /// </summary>
        private Assembly LoadAssembly(string scriptFile)
        {
            try
            {
                return Assembly.LoadFrom(scriptFile);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Runs the entry point of a script type with the host's objects, whose host types are given
        /// in objectTypes. Returns 0, or an error code that GetErrorMessage explains.
        /// </summary>
        public unsafe short RunMethod(string scriptFile, string typeName, essEntryPoint scriptType, short[] objectTypes, params object[] arguments)
        {
            fErrorMessage = string.Empty;
            Assembly assembly = LoadAssembly(scriptFile);
            if (null == assembly)
                return 60;

            Type attributeType = AttributeFromScriptType(scriptType);
            Type type = null;
            foreach (Type candidate in assembly.GetTypes())
            {
                if (candidate.Name == typeName || candidate.FullName == typeName)
                    type = candidate;
            }
            if (null == type || null == attributeType)
                return 61;

            short err = 0;
            MethodInfo method = GetMainMethod(type, attributeType, &err, Array.ConvertAll(objectTypes, GetDotNetType));
            if (null == method)
                return err;
            if (0 == GetMethodType(method))
                return 7;

            try
            {
                method.Invoke(null, arguments);
            }
            catch (TargetInvocationException e)
            {
                fErrorMessage = e.InnerException.Message;
                return 20;
            }
            return 0;
        }
    }
}
