using System.Collections.Generic;
using UnityEngine;

namespace EvtaTix.Match.Core
{
    /// <summary>
    /// Stands in for two pieces swapped together (a rainbow piece with a gem, or two bonus pieces);
    /// when matched it sets off the effect of the pair.
    /// </summary>
    public class BonusComboPiece : BoardBaseObject
    {
        BoardPieceInfo _firstPiece;
        BoardPieceInfo _secondPiece;
        ComboMatchType _comboType;

        /// <summary>
        /// A pending combo waits to be matched by a later pass (the delayed rainbow piece).
        /// </summary>
        public bool IsPending { get; private set; }

        /// <summary>
        /// The combo takes the cell of piece1; contentID, when given, replaces the id that the
        /// combo would get from its type.
        /// </summary>
        public void Init(Board board, BoardPieceInfo piece1, BoardPieceInfo piece2, ComboMatchType comboType, bool isPending,
                         string contentID, bool placeholder)
        {
            _firstPiece = new BoardPieceInfo(piece1);
            _secondPiece = new BoardPieceInfo(piece2);
            _comboType = comboType;
            IsPending = isPending;

            BoardPieceInfo info = new BoardPieceInfo(piece1);
            info.Type = BoardPieceType.BonusCombo;
            info.IsMovable = false;
            info.IsMatchable = false;
            base.Init(board, info, placeholder);
            if (!string.IsNullOrEmpty(contentID))
            {
                _contentID = contentID;
            }
        }

        protected override void TriggerBonus(float visualDelay)
        {
            VisibleArea area = GameBoard.CurrentVisibleArea;
            List<BoardBaseObject> targets = new List<BoardBaseObject>();
            BoardPieceType rainbowPartner = RainbowPartner();

            if (_comboType == ComboMatchType.MatchFive || _comboType == ComboMatchType.MatchSix ||
                (Has(ComboMatchType.MatchFive) && Has(ComboMatchType.MatchSix)))
            {
                // Two rainbow pieces clear the whole visible board.
                targets.AddRange(GameBoard.GetPiecesInArea(area.MinRow, area.MaxRow, area.MinColumn, area.MaxColumn));
            }
            else if (rainbowPartner != BoardPieceType.BonusCombo)
            {
                // A rainbow piece with a gem clears the gem's colour; with a bonus piece, every piece
                // of that colour goes off as that bonus.
                BoardPieceColor color = PartnerColor();
                List<BoardBaseObject> sameColor = GameBoard.GetVisiblePiecesOfColor(color);
                targets.AddRange(sameColor);
                if (rainbowPartner != BoardPieceType.Gem)
                {
                    foreach (BoardBaseObject piece in sameColor)
                    {
                        targets.AddRange(BonusArea(rainbowPartner, piece.Info.Row, piece.Info.Column, area));
                    }
                }
                if (Has(ComboMatchType.MatchSix))
                {
                    targets.AddRange(GameBoard.GetPiecesInArea(Info.Row - 1, Info.Row + 1, Info.Column - 1, Info.Column + 1));
                }
            }
            else if (_comboType == ComboMatchType.MatchFour)
            {
                // Two striped pieces clear a cross.
                targets.AddRange(GameBoard.GetPiecesInArea(Info.Row, Info.Row, area.MinColumn, area.MaxColumn));
                targets.AddRange(GameBoard.GetPiecesInArea(area.MinRow, area.MaxRow, Info.Column, Info.Column));
            }
            else if (Has(ComboMatchType.MatchFour))
            {
                // A striped piece with an L or T clears three rows and three columns.
                targets.AddRange(GameBoard.GetPiecesInArea(Info.Row - 1, Info.Row + 1, area.MinColumn, area.MaxColumn));
                targets.AddRange(GameBoard.GetPiecesInArea(area.MinRow, area.MaxRow, Info.Column - 1, Info.Column + 1));
            }
            else
            {
                // Two L or T pieces clear the 5 by 5 block around the combo.
                targets.AddRange(GameBoard.GetPiecesInArea(Info.Row - 2, Info.Row + 2, Info.Column - 2, Info.Column + 2));
            }
            HitPieces(targets, visualDelay);
        }

        public override void Matched(bool isAjacentMatch = false, float visualDelay = 0)
        {
            if (IsDestroyed)
            {
                return;
            }
            IsDestroyed = true;
            MatchBehindPiece(visualDelay);
            TriggerBonus(visualDelay);
            GameBoard.DestroyPiece(this, visualDelay);
        }

        bool Has(ComboMatchType type)
        {
            return (_comboType & type) != 0;
        }

        /// <summary>
        /// The type of the piece swapped with a lone rainbow piece, or BonusCombo when there is no
        /// lone rainbow piece.
        /// </summary>
        BoardPieceType RainbowPartner()
        {
            bool firstRainbow = IsRainbow(_firstPiece.Type);
            bool secondRainbow = IsRainbow(_secondPiece.Type);
            if (firstRainbow == secondRainbow)
            {
                return BoardPieceType.BonusCombo;
            }
            return firstRainbow ? _secondPiece.Type : _firstPiece.Type;
        }

        BoardPieceColor PartnerColor()
        {
            BoardPieceInfo partner = IsRainbow(_firstPiece.Type) ? _secondPiece : _firstPiece;
            if (BoardPieceUtilities.IsRegularColor(partner.Color))
            {
                return partner.Color;
            }
            return GameBoard.GetMostCommonVisibleColor();
        }

        static bool IsRainbow(BoardPieceType type)
        {
            return type == BoardPieceType.MatchFive || type == BoardPieceType.MatchSix;
        }

        List<BoardBaseObject> BonusArea(BoardPieceType type, int row, int column, VisibleArea area)
        {
            switch (type)
            {
                case BoardPieceType.HMatchFour:
                    return GameBoard.GetPiecesInArea(row, row, area.MinColumn, area.MaxColumn);
                case BoardPieceType.VMatchFour:
                    return GameBoard.GetPiecesInArea(area.MinRow, area.MaxRow, column, column);
                default:
                    return GameBoard.GetPiecesInArea(row - 1, row + 1, column - 1, column + 1);
            }
        }
    }
}
