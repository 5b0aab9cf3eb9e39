namespace EvtaTix.Match.Core
{
    /// <summary>
    /// A cage holds the piece in its slot: the piece cannot move and a match on it breaks the cage.
    /// </summary>
    public class CageBlocker : AboveBoardBaseObject
    {
        public void CagePiece()
        {
            BoardBaseObject piece = _board.GetPiece(Info.Row, Info.Column);
            if (piece != null)
            {
                piece.IsCaged = true;
            }
        }

        protected override void OnRemoved()
        {
            BoardBaseObject piece = _board.GetPiece(Info.Row, Info.Column);
            if (piece != null)
            {
                piece.IsCaged = false;
            }
        }
    }
}
