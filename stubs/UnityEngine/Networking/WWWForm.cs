// Engine stand-in: WWWForm, the fields of a form post, sent url-encoded as the engine does.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public class WWWForm
	{
		private readonly List<KeyValuePair<string, string>> m_fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value)
		{
			m_fields.Add(new KeyValuePair<string, string>(fieldName, value ?? string.Empty));
		}

		public void AddField(string fieldName, int i)
		{
			AddField(fieldName, i.ToString());
		}

		/// <summary>The body: application/x-www-form-urlencoded, UTF-8.</summary>
		public byte[] data
		{
			get
			{
				var body = new StringBuilder();
				foreach (var pair in m_fields)
				{
					if (body.Length > 0)
						body.Append('&');
					body.Append(WWW.EscapeURL(pair.Key)).Append('=').Append(WWW.EscapeURL(pair.Value));
				}
				return Encoding.UTF8.GetBytes(body.ToString());
			}
		}
	}
}
