/*
 * Final board state that does nothing each frame.
 */
using Prime31.StateKit;
using EvtaTix.Match.Core;

namespace EvtaTix.Match.Core {

    public class End : SKState<BoardManager> {

        public override void update(float deltaTime) {

        }
    }
}
