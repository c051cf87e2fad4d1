/*
 * Records the skin name worn in each avatar part slot, with Slot mapping item types onto shared
 * entries.
 */
using System.Collections.Generic;
using Spine.Unity;
using UnityEngine;

public enum ItemType
{
    Hair,
    Face,
    Cap,
    Message,
    Body,
    Costume,
}

// 아바타(Spine) 파츠별 스킨
public class SkinControlGraphic : MonoBehaviour
{
    public SkeletonGraphic skeletonGraphic;

    // 파츠 슬롯별 착용 스킨 (모자와 메시지는 같은 슬롯)
    public readonly Dictionary<ItemType, string> equipSkins = new Dictionary<ItemType, string>();

    static ItemType Slot(ItemType type) { return type == ItemType.Message ? ItemType.Cap : type; }

    public void Equip(ItemType type, string skinName)
    {
        // Equipping replaces whatever the slot held, so equipping a Message drops the Cap's name
        // and vice versa.
        equipSkins[Slot(type)] = skinName;
    }

    public void UnEquip(ItemType type)
    {
        // Removing a slot that holds nothing does nothing.
        equipSkins.Remove(Slot(type));
    }
}
