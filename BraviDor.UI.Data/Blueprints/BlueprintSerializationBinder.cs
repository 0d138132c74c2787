/*
 * Maps the type names found in a binary-serialized stream to types that can be loaded now, for use
 * during BinaryFormatter deserialization. BindToType first tries the name exactly as stored. Names
 * containing "BraviDor.Data." are then retried in AM.Data.Entities, and after that in
 * AM.Data.Types, with the namespace rewritten for the latter. Generic List names get their [[...]]
 * element type rebound, and the list name is rebuilt around it. When nothing matches, the result
 * is null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;

namespace BraviDor.UI.Data.Blueprints
{
    internal class BlueprintSerializationBinder : SerializationBinder
    {
        private const string AmDataEntitiesAssemblyName = "AM.Data.Entities";
        private const string AmDataTypesAssemblyName = "AM.Data.Types";
        private const string LegacyAssemblyName = "BraviDor.Data.";

        public override Type BindToType(string assemblyName, string typeName)
        {
            Type resultType = Type.GetType(String.Format("{0}, {1}", typeName, assemblyName));

            if (resultType == null && typeName.Contains(LegacyAssemblyName))
            {
                resultType = BindLegacyType(assemblyName, typeName);
            }
            if (resultType == null && typeName.Contains("List`1[["))
            {
                // The lazy pattern captures the first [[...]] group, which is the element type of
                // a List`1 name.
                var regex = new Regex(@"\[\[(.*?)\]\]");
                var m = regex.Match(typeName);
                if (!string.IsNullOrEmpty(m.Value))
                {
                    // For example, "[[BraviDor.Data.X, BraviDor.Data.Entities, Version=...]]"
                    // becomes arr[0] "BraviDor.Data.X" and arr[1] " BraviDor.Data.Entities". The
                    // leading space does not matter to the Contains checks.
                    var arr = m.Value.Trim(new[] { '[', ']' }).Split(',');

                    if (arr.Length > 1)
                    {
                        var legacyName = arr[0];
                        var legacyAssembly = arr[1];

                        Type realType = BindLegacyType(legacyAssembly, legacyName);
                        if (realType != null)
                        {
                            // This drops version, culture and key, so "T, Asm, Version=...,
                            // Culture=..." becomes "T, Asm".
                            string changedListType = ToShortAssemblyQualifiedName(realType.AssemblyQualifiedName);

                            string editedListName = regex.Replace(typeName, string.Format("[[{0}]]", changedListType));

                            // Type.GetType with no assembly name searches only the calling
                            // assembly and mscorlib, so this list type needs its assembly
                            // appended.
                            if (editedListName.StartsWith("BraviDor.Data.Types.EditableList"))
                            {
                                editedListName += ", AM.Data.Types";
                            }

                            resultType = Type.GetType(editedListName);
                        }
                    }
                }
            }
            return resultType;
        }

        private Type BindLegacyType(string assemblyName, string typeName)
        {
            Type resultType = null;
            // Names in this namespace that start with List are looked up unchanged in
            // AM.Data.Types.
            if (typeName.StartsWith("BraviDor.Data.Types.List"))
            {
                resultType = Type.GetType(ToShortAssemblyQualifiedName(typeName, AmDataTypesAssemblyName));
            }
            else if (assemblyName.Contains(LegacyAssemblyName))
            {
                // Otherwise the same type name is tried in AM.Data.Entities first, with
                // AM.Data.Types as the fallback.
                resultType = Type.GetType(String.Format("{0}, {1}", typeName, AmDataEntitiesAssemblyName));

                if (resultType == null)
                {
                    resultType = BindAmDataTypes(typeName);
                }
            }
            return resultType;
        }

        private string ToShortAssemblyQualifiedName(string assemblyQualifiedName)
        {
            // This keeps only the first two comma-separated parts, trimmed. A name without a comma
            // is returned unchanged.
            var arr = assemblyQualifiedName.Split(',');
            if (arr.Length > 1)
            {
                return (String.Format("{0}, {1}", arr[0].Trim(), arr[1].Trim()));
            }

            return assemblyQualifiedName;
        }

        private string ToShortAssemblyQualifiedName(string typeName, string assemblyName)
        {
            return (String.Format("{0}, {1}", typeName.Trim(), assemblyName.Trim()));
        }

        private Type BindAmDataTypes(string typeName)
        {
            Type resultType = Type.GetType(ToShortAssemblyQualifiedName(typeName, AmDataTypesAssemblyName));

            if (resultType == null)
            {
                // For example, "BraviDor.Data.X" is retried as "BraviDor.Data.Types.X" in
                // AM.Data.Types.
                resultType = Type.GetType(ToShortAssemblyQualifiedName(typeName.Replace(LegacyAssemblyName, "BraviDor.Data.Types."), AmDataTypesAssemblyName));
            }
            return resultType;
        }
    }
}
