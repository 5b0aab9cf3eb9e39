using System.Collections.Generic;
using EvtaTix.Store;
using UnityEngine;

namespace EvtaTix.Match.Core
{
    /// <summary>
    /// Uses the selected booster on the tapped pieces, spends one from the inventory (not in the
    /// level editor), deselects it and goes on to Matching; a booster the pieces cannot take goes
    /// back to Matchable unspent.
    /// </summary>
    public class Boosting : MoveState
    {
        bool _used;

        public override void begin()
        {
            _done = false;
            _used = false;
            _context.CurrentMatches = null;

            Booster booster = _context.CurrentBooster;
            List<BoardBaseObject> targets = new List<BoardBaseObject>();
            AddTarget(targets, _context.SwappingObject1);
            AddTarget(targets, _context.SwappingObject2);

            if (booster != null && booster.Execute(_context, targets, OnMoveComplete))
            {
                _used = true;
                Spend(booster.Type);
                Events.Instance.Raise(new BoosterEvent { Event = BoosterEvent.EventType.BOOSTER_EXECUTED, BoosterEventType = booster.Type });
            }
            else
            {
                _done = true;
            }

            if (booster != null)
            {
                Events.Instance.Raise(new BoosterEvent { Event = BoosterEvent.EventType.DEACTIVATE_BOOSTER, BoosterEventType = booster.Type });
            }
            _context.CurrentBooster = null;
        }

        protected override bool TookEffect
        {
            get { return _used; }
        }

        static void AddTarget(List<BoardBaseObject> targets, GameObject obj)
        {
            BoardBaseObject piece = obj != null ? obj.GetComponent<BoardBaseObject>() : null;
            if (piece != null)
            {
                targets.Add(piece);
            }
        }

        void Spend(BoosterType type)
        {
            if (_context.CurrentSession.LevelEditingEnabled || GameStoreData.Instance == null)
            {
                return;
            }
            // Spent at once on the board, then on the server, whose inventory comes back.
            string useBundleId = GameStoreUtils.GetBundleIdForBoosterUse(type).ToUpper();
            GameStoreData.Instance.ApplyBundle(useBundleId);
            PlayerPersistenceManager.Instance.RequestBundle(useBundleId);
        }
    }
}
