/*
 * Serialized holder for a parent transform and a list of WordBoxData, with no behavior of its own.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Lorleria
{
	public class EbookPageUnitObject : MonoBehaviour 
	{
        [SerializeField] private Transform tfParent;
        [SerializeField] private List<WordBoxData> _WordBoxDatas;
	}
}
