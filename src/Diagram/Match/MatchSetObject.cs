/*
 * Unity component listing the MatchItemSet entries that make up one match set.
 */
using System.Collections.Generic;
using BestHTTP.SignalRCore.Messages;
using UnityEngine;

namespace Diagram.Match {
	public class MatchSetObject : MonoBehaviour {
		public List<MatchItemSet> setItems = new List<MatchItemSet>();
	}
}
