using System;
using System.Collections.Generic;
using System.Reflection;
using HarmonyLib;
using UnityEngine;
namespace CruiserDisconnectFix;
/// <summary>
/// Reads and writes game fields by name, so that a missing field is a false result and not an
/// exception.
/// </summary>
internal static class ReflectionUtil
{
    /// <summary>Public and private instance fields of the type and of each of its base types.</summary>
    internal static IEnumerable<FieldInfo> GetAllInstanceFields(Type type)
    {
        for (Type current = type; current != null; current = current.BaseType)
        {
            foreach (FieldInfo field in current.GetFields(
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                yield return field;
            }
        }
    }

    internal static bool TryGetBool(object target, string fieldName, out bool value)
    {
        value = false;
        FieldInfo field = FindField(target, fieldName, typeof(bool));
        if (field == null)
        {
            return false;
        }

        value = (bool)field.GetValue(target);
        return true;
    }

    internal static bool TrySetBool(object target, string fieldName, bool value)
    {
        FieldInfo field = FindField(target, fieldName, typeof(bool));
        field?.SetValue(target, value);
        return field != null;
    }

    internal static bool TryClearTransformReference(object target, string fieldName)
    {
        FieldInfo field = FindField(target, fieldName, typeof(Transform));
        field?.SetValue(target, null);
        return field != null;
    }

    /// <summary>The exception that a reflected call threw, rather than its wrapper.</summary>
    internal static Exception Unwrap(Exception exception)
    {
        return exception is TargetInvocationException { InnerException: not null } wrapper
            ? wrapper.InnerException
            : exception;
    }

    static FieldInfo FindField(object target, string fieldName, Type fieldType)
    {
        FieldInfo field = target == null ? null : AccessTools.Field(target.GetType(), fieldName);
        return field != null && field.FieldType == fieldType ? field : null;
    }
}
