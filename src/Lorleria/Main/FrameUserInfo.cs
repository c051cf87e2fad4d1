/*
 * Dresses the avatar's skeleton from Avatar data and then keeps it playing randomly chosen
 * actions. SetAvatar fills each slot, substituting default item names for null or empty values,
 * then restarts the CoRandomAction chain.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace Lorleria.Main
{
    /// <summary>
    /// <user-avatar> 캐릭터 프레임
    /// </summary>
    public class FrameUserInfo : MonoBehaviour
    {
        public TextMeshProUGUI textName;
        public SkinControlGraphic skinControlGraphic;
        
        public void SetAvatar(Lorleria.Http.Avatar _data)
        {
            // A null avatar is replaced by a new Avatar so the slots below fall back in the same
            // way.
            if (_data == null)
            {
                _data = new Lorleria.Http.Avatar();
            }

            string _hair = string.IsNullOrEmpty(_data.hair) ? "hair_default" : _data.hair;
            skinControlGraphic.Equip( ItemType.Hair, _hair);

            string _face = string.IsNullOrEmpty(_data.face) ? "face_default" : _data.face;
            skinControlGraphic.Equip( ItemType.Face, _face);

            // 머리 악세사리가 있는 경우
            string _cap = string.IsNullOrEmpty(_data.cap) ? "" : _data.cap;
            string _menq = string.IsNullOrEmpty(_data.message) ? "" : _data.message;
            // Cap and Message share the head: a cap wins over a message, and with neither the Cap
            // slot is unequipped.
            if (!string.IsNullOrEmpty(_cap) )
            {
                skinControlGraphic.Equip(ItemType.Cap, _cap);
            }
            else if (!string.IsNullOrEmpty(_menq))
            {
                skinControlGraphic.Equip(ItemType.Message, _menq);
            }
            else
            {
                skinControlGraphic.UnEquip(ItemType.Cap);
            }

            string _body = string.IsNullOrEmpty(_data.body) ? "body_default" : _data.body;
            Debug.Log("_body " + _body);
            skinControlGraphic.Equip(ItemType.Body, _body);

            string _costume = string.IsNullOrEmpty(_data.costume) ? "" : _data.costume;
            // The costume is equipped only when present; no default is applied and nothing is
            // unequipped here.
            if (!string.IsNullOrEmpty(_costume))
            {
                skinControlGraphic.Equip(ItemType.Costume, _costume);
            }
            
            var actions = new List<string>();
            actions.Add("Idle0");
            actions.Add("Idle1");
            actions.Add("Idle2");
            actions.Add("Dance0");
            actions.Add("Dance1");
            actions.Add("Gas");

            // Stopping first ends any chain from an earlier call, so repeated calls do not stack
            // animation loops.
            StopAllCoroutines();
            StartCoroutine(CoRandomAction(actions));
        }

        IEnumerator CoRandomAction(List<string> actions)
        {
            // Integer Random.Range excludes its upper bound, so any of the six names can be
            // picked; after 3 to 10 seconds the next pass starts itself.
            skinControlGraphic.skeletonGraphic.ChangeAnimation(actions[UnityEngine.Random.Range(0, actions.Count)], true);
            yield return new WaitForSeconds(UnityEngine.Random.Range(3f, 10f));
            StartCoroutine(CoRandomAction(actions));
        }
    }
}
