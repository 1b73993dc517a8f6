/*
 * Holds string-keyed parameters as plain objects and reads them back with typed getters. Each
 * TryGet method looks up the key and succeeds only when the stored object is of the requested
 * type, with no conversion; otherwise it returns false and leaves the type's default in the out
 * value. Each Get method calls its TryGet and returns that default on any miss.
 */
using System;
using System.Collections.Generic;

namespace landavik.Common.ViewModels.Base
{
	public class InitParamBundle : Dictionary<string, object>
	{
		public InitParamBundle() { }

		public InitParamBundle(IDictionary<string, object> dict) : base(dict) { }

		public InitParamBundle(string key, object o)
		{
			// Dictionary.Add throws on a null key.
			this.Add(key, o);
		}

		/// <summary>
		/// Returns string.Empty, not null, when the key is missing or holds a non-string.
		/// </summary>
		public string GetString(string key)
		{
			string val;
			this.TryGetString(key, out val);
			return val;
		}

		public bool TryGetString(string key, out string val)
		{
			var hasVal = false;
			val = string.Empty;
			// A stored null fails the pattern test below, so it reads like a missing key.
			if (this.TryGetValue(key, out var o))
			{
				if (o is string s)
				{
					val = s;
					hasVal = true;
				}
			}
			return hasVal;
		}

		public Guid GetGuid(string key)
		{
			this.TryGetGuid(key, out var val);
			return val;
		}

		public bool TryGetGuid(string key, out Guid val)
		{
			var hasVal = false;
			val = Guid.Empty;
			if (this.TryGetValue(key, out var o))
			{
				if (o is Guid guid)
				{
					val = guid;
					hasVal = true;
				}
			}
			return hasVal;
		}

		public bool GetBool(string key)
		{
			this.TryGetBool(key, out var val);
			return val;
		}

		public bool TryGetBool(string key, out bool val)
		{
			var hasVal = false;
			val = false;
			if (this.TryGetValue(key, out var o))
			{
				if (o is bool b)
				{
					val = b;
					hasVal = true;
				}
			}
			return hasVal;
		}

		public double GetDouble(string key)
		{
			this.TryGetDouble(key, out var val);
			return val;
		}

		public bool TryGetDouble(string key, out double val)
		{
			var hasVal = false;
			val = 0;
			if (this.TryGetValue(key, out var o))
			{
				// Matching is exact: a boxed int 5 stored here fails, so GetDouble returns 0.
				if (o is double d)
				{
					val = d;
					hasVal = true;
				}
			}
			return hasVal;
		}

		public decimal GetDecimal(string key)
		{
			this.TryGetDecimal(key, out var val);
			return val;
		}

		public bool TryGetDecimal(string key, out decimal val)
		{
			var hasVal = false;
			val = 0.0m;
			if (this.TryGetValue(key, out var o))
			{
				if (o is decimal dec)
				{
					val = dec;
					hasVal = true;
				}
			}
			return hasVal;
		}

		public int GetInt(string key)
		{
			this.TryGetInt(key, out var val);
			return val;
		}

		public bool TryGetInt(string key, out int val)
		{
			bool hasVal = false;
			val = 0;
			if (this.TryGetValue(key, out var o))
			{
				// A boxed long or short fails this test too and yields 0.
				if (o is int i)
				{
					val = i;
					hasVal = true;
				}
			}
			return hasVal;
		}
	}
}
