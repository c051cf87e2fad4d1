/*
 * Holds a list of transforms for words placed on this object.
 */
using System.Collections.Generic;
using UnityEngine;

public class WordBankItemLine : MonoBehaviour
{
	public List<Transform> tfWords = new List<Transform>();
}
