/*
 * Notification record from JSON, with Title, Body, Action and Seconds all required.
 */
using Velrolia.MiniJSON;
using System;
using System.Collections.Generic;

namespace Velrolia.CodyCross.Domain
{
    public class LocalNotification
    {
        public LocalNotification()
        {
            Id = Guid.NewGuid();
            Title = string.Empty;
            Body = string.Empty;
            Action = string.Empty;
            Seconds = 0;
        }

        public LocalNotification(Dictionary<string, object> json) : this()
        {
            // Replaces the Guid already set by the parameterless constructor, so Id is always
            // fresh and never read from the data.
            Id = Guid.NewGuid();
            Title = json["Title"].AsString();
            Body = json["Body"].AsString();
            Action = json["Action"].AsString();
            Seconds = json["Seconds"].AsInt();
        }

        public Guid Id { get; set; }

        public string Title { get; set; }

        public string Body { get; set; }

        public string Action { get; set; }

        public int Seconds { get; set; }
    }
}
