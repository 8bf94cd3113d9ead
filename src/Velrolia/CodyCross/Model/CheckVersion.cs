/*
 * Holds the server's answer on whether the app must update, plus a message. The JSON constructor
 * needs both the MustUpdate and Message keys; the empty constructor gives false and an empty
 * string.
 */
using Velrolia.CodyCross.Domain;
using Velrolia.CodyCross.Service;
using Velrolia.CodyCross.Util.Network;
using Velrolia.MiniJSON;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Velrolia.CodyCross.Model {
    public class CheckVersion {

        public bool MustUpdate { get; set; }
        public string Message { get; set; }

        public CheckVersion() {
            MustUpdate = false;
            Message = string.Empty;
        }

        public CheckVersion(Dictionary<string, object> json) : this() {
            MustUpdate = json["MustUpdate"].AsBoolean();
            Message = json["Message"].AsString();
        }
    }
}
