using LitJson;
using System.Xml.Serialization;
using UnityEngine;

namespace Lorleria.Http
{
	/// <summary>
	/// Base for request and response payloads. Each subclass decides the text format that Serialize
	/// and DeSerialize use.
	/// </summary>
	public abstract class AbstractDao
	{
		protected AbstractDao()
		{
		}

		internal abstract string Serialize();
		/// <summary> json set params not read only fields </summary>
		internal abstract void DeSerialize(string json);
	}
}
