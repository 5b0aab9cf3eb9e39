/*
 * Names the level editor's dialogs: quitting, plus a settings dialog for each game mode, scrolling
 * board type, level boosters and board variations.
 */
using UnityEngine;
using EvtaTix;
using EvtaTix.Enumerations;
using EvtaTix.Match.Core;

using Newtonsoft.Json;

namespace EvtaTix.LevelEditor
{
    public enum DialogOption
    {
        QuitEditor,
        GenericSetting,
        CollectionSetting,
        FindBehindboardSetting,
        ClearBehindboardSetting,
        ObjectiveScrollingSetting,
        CollectibleFollowingSetting,
        LevelBoostersSetting,
        BoardVariationSetting,
    }
}
