/*
 * Inspects script assemblies by reflection to find entry methods tagged with the attribute that
 * matches an essEntryPoint kind, and translates between host object-type codes and .NET types.
 * CountMethods and GetMethods load an assembly through LoadAssembly and scan the public methods of
 * each type. GetMainMethod checks a candidate's parameter list against the expected types and
 * reports 62 or 63 through err. GetErrorMessage turns those and other codes into text, with code
 * 20 returning the stored fErrorMessage.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Fusion.Scripting
{
    internal partial class ScriptManager : Manager
    {
        /// <summary>
        /// Text returned for code 20; it starts empty.
        /// </summary>
        private string fErrorMessage;

        public ScriptManager(IntPtr memInfo)
            : base(memInfo)
        {
            fErrorMessage = string.Empty;
        }

        /// <summary>
        /// Codes not listed, including 0, give an empty string.
        /// </summary>
        public string GetErrorMessage(short err)
        {
            switch (err)
            {
                case 7:
                    return "Script entry point should take one parameter, which is a recognised top-level object";
                case 20:
                    return fErrorMessage;
                case 60:
                    return "Unable to load assembly";
                case 61:
                    return "No suitable public static main method is defined";
                case 62:
                    return "Main method has the wrong parameters";
                case 63:
                    return "Main method does not exist with this entry point";
                default:
                    return "";
            }
        }

        /// <summary>
        /// Counts types, not methods: the inner break stops at the first tagged method, so a type
        /// with three Main methods adds 1. A null assembly gives 0.
        /// </summary>
        public ulong CountMethods(string scriptFile, essEntryPoint scriptType)
        {
            ulong count = 0;
            Assembly assembly = LoadAssembly(scriptFile);
            if (null != assembly)
            {
                Type attributeType = AttributeFromScriptType(scriptType);
                foreach (Type type in assembly.GetTypes())
                {
                    foreach (MethodInfo method in type.GetMethods())
                    {
                        if (method.IsDefined(attributeType, false))
                        {
                            count++;
                            break;
                        }
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// Returns two parallel lists, with type names at index 0 and the display name for the same
        /// type at index 1, so both always have the same length.
        /// </summary>
        public List<string>[] GetMethods(string scriptFile, essEntryPoint scriptType, string culture)
        {
            List<string> typeNames = new List<string>();
            List<string> entryNames = new List<string>();

            Assembly assembly = LoadAssembly(scriptFile);
            if (null != assembly)
            {
                Type attributeType = AttributeFromScriptType(scriptType);
                foreach (Type type in assembly.GetTypes())
                {
                    // Only the first tagged public method of a type is used for naming; untagged
                    // types are skipped entirely.
                    MethodInfo entryMethod = null;
                    foreach (MethodInfo method in type.GetMethods())
                    {
                        if (method.IsDefined(attributeType, false))
                        {
                            entryMethod = method;
                            break;
                        }
                    }
                    if (null == entryMethod)
                        continue;

                    // The type name is the default. A culture-neutral EntryName overrides it, and
                    // a matching culture overrides both and then stays fixed. For example, with
                    // culture "de", the attributes (null, "Run") and ("de", "Start") give "Start"
                    // in either order; with culture "fr" they give "Run".
                    string entryName = type.Name;
                    bool cultureFound = false;
                    foreach (EntryNameAttribute attribute in entryMethod.GetCustomAttributes(typeof(EntryNameAttribute), false))
                    {
                        if (!cultureFound && null == attribute.Culture)
                        {
                            entryName = attribute.Name;
                        }
                        if (null != attribute.Culture && culture == attribute.Culture.ToString())
                        {
                            entryName = attribute.Name;
                            cultureFound = true;
                        }
                    }

                    typeNames.Add(type.Name);
                    entryNames.Add(entryName);
                }
            }

            return new List<string>[] { typeNames, entryNames };
        }

        public AppDomain GetDomain()
        {
            return AppDomain.CurrentDomain;
        }

        /// <summary>
        /// Maps the first parameter's type to the code that GetDotNetType maps back to the same
        /// type: PPSystem gives 1801, Room gives 1001 and Catalogue gives 5000. No parameters, or
        /// any other type, including a subclass, give 0.
        /// </summary>
        private short GetMethodType(MethodInfo method)
        {
            short methodType = 0;
            ParameterInfo[] parameters = method.GetParameters();
            if (parameters.Length > 0)
            {
                Type parameterType = parameters[0].ParameterType;
                if (typeof(PPSystem) == parameterType)
                    methodType = 1801;
                else if (typeof(Room) == parameterType)
                    methodType = 1001;
                else if (typeof(Catalogue) == parameterType)
                    methodType = 5000;
            }
            return methodType;
        }

        /// <summary>
        /// Unknown codes fall back to object, and both 4 and 302 map to string.
        /// </summary>
        private Type GetDotNetType(short objectType)
        {
            switch (objectType)
            {
                case 2:
                    return typeof(int);
                case 4:
                case 302:
                    return typeof(string);
                case 5:
                    return typeof(object[]);
                case 200:
                    return typeof(LSection);
                case 1001:
                    return typeof(Room);
                case 1003:
                    return typeof(RoomObj);
                case 1019:
                    return typeof(RoomOrderObj);
                case 1801:
                    return typeof(PPSystem);
                case 5000:
                    return typeof(Catalogue);
                default:
                    return typeof(object);
            }
        }

        /// <summary>
        /// Scans the public static methods of objectType that carry attributeType and returns the
        /// first whose parameters match methodTypes in count and order. err is only ever raised,
        /// never cleared: it is set to 62 when a tagged method has the wrong signature, and to 63
        /// when nothing matched and err was still 0. A later match still returns the method but
        /// leaves 62 in err.
        /// </summary>
        private unsafe MethodInfo GetMainMethod(Type objectType, Type attributeType, short* err, params Type[] methodTypes)
        {
            MethodInfo mainMethod = null;

            foreach (MethodInfo method in objectType.GetMethods(BindingFlags.Static | BindingFlags.Public))
            {
                if (!method.IsDefined(attributeType, false))
                    continue;

                ParameterInfo[] parameters = method.GetParameters();
                if (parameters.Length != methodTypes.Length)
                {
                    *err = 62;
                    continue;
                }

                bool matches = true;
                for (int i = 0; i < parameters.Length; i++)
                {
                    Type parameterType = parameters[i].ParameterType;
                    // An enum parameter is accepted where int is expected; otherwise the types
                    // must be exactly equal, so a derived type does not match.
                    bool enumAsInt = parameterType.IsEnum && typeof(int) == methodTypes[i];
                    if (parameterType != methodTypes[i] && !enumAsInt)
                    {
                        matches = false;
                        break;
                    }
                }

                if (matches)
                {
                    mainMethod = method;
                    break;
                }

                *err = 62;
            }

            if (null == mainMethod && 0 == *err)
                *err = 63;

            return mainMethod;
        }

        /// <summary>
        /// Kinds without a case return null.
        /// </summary>
        private Type AttributeFromScriptType(essEntryPoint scriptType)
        {
            Type attributeType = null;
            switch (scriptType)
            {
                case essEntryPoint.essMain:
                    attributeType = typeof(MainAttribute);
                    break;
                case essEntryPoint.essReportSection:
                    attributeType = typeof(ReportSectionAttribute);
                    break;
                case essEntryPoint.essModifier:
                    attributeType = typeof(ModifierAttribute);
                    break;
                case essEntryPoint.essInfobar:
                    attributeType = typeof(InfobarAttribute);
                    break;
                case essEntryPoint.essOpenCreateRoom:
                    attributeType = typeof(OpenCreateRoomAttribute);
                    break;
                case essEntryPoint.essClosingRoom:
                    attributeType = typeof(ClosingRoomAttribute);
                    break;
                case essEntryPoint.essDuplicateRoom:
                    attributeType = typeof(DuplicateRoomAttribute);
                    break;
                case essEntryPoint.essGenerateOrder:
                    attributeType = typeof(GenerateOrderAttribute);
                    break;
                case essEntryPoint.essReportBackgroundSafe:
                    attributeType = typeof(ReportBackgroundSafeAttribute);
                    break;
            }
            return attributeType;
        }
    }
}
