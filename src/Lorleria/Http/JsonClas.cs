/*
 * Gives request objects JSON support: LitJson writes them out, and Unity's JsonUtility overwrites
 * this instance's fields when reading.
 */
using System;
using System.Xml.Serialization;
using LitJson;
using UnityEngine;
using Object=UnityEngine.Object;

namespace Lorleria.Http
{
	public class JsonDao : AbstractDao
	{

		internal override string Serialize()
		{
			return JsonMapper.ToJson(this);
		}

		internal override void DeSerialize(string json)
		{
			JsonUtility.FromJsonOverwrite(json, this);
		}
	}
}
