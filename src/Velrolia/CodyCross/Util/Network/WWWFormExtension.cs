using System;
using System.Collections;
using UnityEngine;
using Velrolia.MiniJSON;

namespace Velrolia.CodyCross.Util.Network
{
    /// <summary>
    /// Form fields that are not text or int: a Guid as its text, a list or dictionary as JSON text.
    /// </summary>
    public static class WWWFormExtension
    {
        public static void AddField(this WWWForm form, string fieldName, Guid value)
        {
            form.AddField(fieldName, value.ToString());
        }

        public static void AddField(this WWWForm form, string fieldName, IEnumerable value)
        {
            form.AddField(fieldName, Json.Serialize(value));
        }
    }
}
