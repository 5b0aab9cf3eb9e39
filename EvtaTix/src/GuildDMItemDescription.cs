/*
 * Serializable pair of an icon sprite and the GuildDM message that GuildDMItemComponent.SetData
 * shows.
 */
using System;
using EvtaTix.TransactionServer;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class GuildDMItemDescription
{
    [SerializeField]
    public Sprite Icon;
    [SerializeField]
    public GuildDM GuildDM;
}
