/*
 * Stores a collection of GamePlayResult values in one binary file under Unity's persistent data
 * path and reads it back. SaveResults overwrites the file on each call. LoadResults deserializes
 * the file through ResultsBinder, which accepts only types from GamePlayResult's assembly, simple
 * values and System.Collections.Generic collections, and it returns an empty list when there is
 * nothing usable.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

namespace Calrorio
{
    public static class SaveSystem
    {
        /// <summary>
        /// The leading slash is needed because this name is appended straight onto
        /// persistentDataPath with no separator.
        /// </summary>
        private static readonly string mFileName = "/gamePlayReasults.dta";

        public static void SaveResults(IEnumerable<GamePlayResult> resutls)
        {
            BinaryFormatter formatter = new BinaryFormatter();
            
            // FileMode.Create truncates any existing file, so each save replaces all earlier
            // results instead of adding to them.
            using (FileStream stream = new FileStream(Application.persistentDataPath + mFileName, FileMode.Create))
            {
                formatter.Serialize(stream, resutls);
            }
        }

        public static IEnumerable<GamePlayResult> LoadResults()
        {
            BinaryFormatter formatter = new BinaryFormatter();
            // The binder must be set before Deserialize runs, so every type named in the file
            // passes its check.
            formatter.Binder = new ResultsBinder();

            var path = Application.persistentDataPath + mFileName;

            if (File.Exists(path))
            {
                using (FileStream stream = new FileStream(path, FileMode.OpenOrCreate))
                {
                    // A root object of another type makes the cast yield null and falls through to
                    // the empty list, while a refused type throws SerializationException, which is
                    // not caught here.
                    var results = formatter.Deserialize(stream) as IEnumerable<GamePlayResult>;
                    if (results != null)
                    {
                        return results;
                    }
                }
            }

            // This is reached when the file is absent or the cast failed.
            return new List<GamePlayResult>();
        }

        // Restricts deserialization to the game's own types, simple values and generic collections.
        private sealed class ResultsBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                // Type.GetType returns null for an unresolvable name, which is refused the same
                // way as a disallowed type.
                Type type = Type.GetType(typeName + ", " + assemblyName);
                if (type == null || !IsAllowed(type))
                {
                    throw new SerializationException("Type not allowed in saved results: " + typeName);
                }
                return type;
            }

            private static bool IsAllowed(Type type)
            {
                if (type.IsArray)
                {
                    return IsAllowed(type.GetElementType());
                }

                // Generic arguments are checked first, so List<GamePlayResult> passes because
                // GamePlayResult is in the game's assembly and List<> is in
                // System.Collections.Generic.
                if (type.IsGenericType)
                {
                    foreach (Type argument in type.GetGenericArguments())
                    {
                        if (!IsAllowed(argument))
                        {
                            return false;
                        }
                    }
                    // Switching to the open definition makes the checks below test List<> rather
                    // than List<int>.
                    type = type.GetGenericTypeDefinition();
                }

                if (type.Assembly == typeof(GamePlayResult).Assembly)
                {
                    return true;
                }

                if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)
                    || type == typeof(DateTime) || type == typeof(TimeSpan) || type == typeof(Guid))
                {
                    return true;
                }

                // Other namespaces in the same assembly as List<> are refused.
                return type.Assembly == typeof(List<>).Assembly && type.Namespace == "System.Collections.Generic";
            }
        }
    }
}
