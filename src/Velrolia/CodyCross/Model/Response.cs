/*
 * Server reply envelope with a success flag, status, message and record list. The JSON constructor
 * casts each value directly, so a missing key or a value of the wrong type throws.
 */
using System;
using System.Collections.Generic;
using Velrolia.MiniJSON;

namespace Velrolia.CodyCross.Model
{
	public class Response
	{
		public bool Ok { get; set; }
		public ResponseStatus Status { get; set; }
		public string Message { get; set; }
		public List<object> Records { get; set; }

		public Response ()
		{
		}

		public Response (Dictionary<string, object> json)
		{
			Ok = (bool)json ["Ok"];
			Status = (ResponseStatus)Convert.ToInt32 (json ["Status"]);
			Message = (string)json ["Message"];
			Records = (List<object>)json ["Records"];
		}
	}
}
