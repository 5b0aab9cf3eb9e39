/*
 * Serializable data for one thread row: the icon sprite, the GuildDMSummary, and the GuildMember
 * whose name the row shows.
 */
using System;
using EvtaTix.TransactionServer;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class GuildDMSummaryItemDescription
{
    [SerializeField]
    public Sprite Icon;
    [SerializeField]
    public GuildDMSummary GuildDMSummary;
    [SerializeField]
    public GuildMember Friend;
}
