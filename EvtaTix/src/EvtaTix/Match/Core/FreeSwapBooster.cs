using System;
using System.Collections.Generic;

namespace EvtaTix.Match.Core
{
    /// <summary>
    /// Swaps two tapped pieces, anywhere on the board, whether or not the swap makes a match; no
    /// move is spent.
    /// </summary>
    public class FreeSwapBooster : Booster
    {
        public override BoosterType Type
        {
            get { return BoosterType.FREE_SWAP; }
        }

        public override int TargetCount
        {
            get { return 2; }
        }

        public override bool Execute(BoardManager boardManager, List<BoardBaseObject> targets, Action onComplete)
        {
            if (targets.Count < 2 || targets[0] == null || targets[1] == null || targets[0] == targets[1])
            {
                return false;
            }
            return boardManager.SwapTwoObjects(targets[0].gameObject, targets[1].gameObject, onComplete, true);
        }
    }
}
