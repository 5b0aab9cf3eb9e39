using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The friends at one place of the map overview: the first one's picture and how many more.
/// </summary>
[RequireComponent(typeof(RectTransform))]
public class FriendsProgressComponent : ComponentController
{
    [SerializeField] private SocialImageComponent _picture;
    [SerializeField] private Text _moreCount;

    public void Init(List<string> facebookIds)
    {
        _picture.SetImage(facebookIds[0]);
        _moreCount.text = facebookIds.Count > 1 ? "+" + (facebookIds.Count - 1) : string.Empty;
        Init();
    }
}
