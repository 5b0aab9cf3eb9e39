using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A region's tile on the map overview, its map picture and name; or the coming-soon tile after
/// the last region.
/// </summary>
public class MinimapRegionComponent : ComponentController
{
    [SerializeField] private Image _mapImage;
    [SerializeField] private Text _name;

    public void Init(int regionId)
    {
        _mapImage.sprite = SingletonGameObject<ContentManager>.Instance.GetSprite("MAP_R" + regionId);
        _name.text = ScriptLocalization.Get(SingletonGameObject<GameManager>.Instance.RegionDataManager.GetDataById(regionId).Name);
        Init();
    }

    public void InitComingSoonComponent()
    {
        _mapImage.gameObject.SetActive(false);
        _name.text = ScriptLocalization.Get("Map_Coming_Soon");
        Init();
    }
}
