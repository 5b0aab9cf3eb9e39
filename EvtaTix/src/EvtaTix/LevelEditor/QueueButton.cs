/*
 * A queue entry button that shows one board piece and tints its background by the piece colour.
 * When clicked, it passes its stored index to the callback given in Init.
 */
using System;
using EvtaTix.Match.Core;
using UnityEngine;
using UnityEngine.UI;

namespace EvtaTix.LevelEditor
{
	public class QueueButton : MonoBehaviour
	{
		[SerializeField] private Image _bkImg;

		[SerializeField] private Text _pieceText;

		[SerializeField] private Text _addtText;
		private int _index;

		private Action<int> _onClick;
		
		/// <summary>
		/// Indexed by the piece's Color cast to int, so the table needs one entry per colour value.
		/// The first entry and the last two leave the tint white.
		/// </summary>
		private Color[] _pieceColor = 
		{
			Color.white, 
			new Color(0.6f, 0.8f, 1f, 1f), 
			new Color(1f, 0.6f, 0.6f, 1f), 
			new Color(1f, 1f, 0.6f, 1f), 
			new Color(1f, 0.8f, 0.6f, 1f), 
			new Color(0.6f, 1f, 0.6f, 1f), 
			new Color(1f, 0.6f, 1f, 1f), 
			Color.white, 
			Color.white
		};

		public void Init(int index, BoardPieceInfo info, Action<int> btnCallback, string addtText = null)
		{
			_index = index;
			_onClick = btnCallback;
			DrawButton(info, addtText);
		}

		public void OnClick()
		{
			_onClick(_index);
		}

		private void DrawButton(BoardPieceInfo piece, string addtText)
		{
			// A null text leaves the extra label as it was.
			if (addtText != null) _addtText.text = addtText;
			Color color = Color.white;
			
			// Multiplying white by the table colour yields that colour unchanged.
			color *= _pieceColor[(int)piece.Color];
			
			_bkImg.color = color;
			if (piece.Type.Equals(BoardPieceType.MultiLayeredBlocker))
			{
				// Multi-layered blockers show the layer and whether they can move: a movable
				// layer-3 piece reads "3M" and an immovable one "3IM".
				_pieceText.text = piece.Layer + (piece.IsMovable ? "M" : "IM");
			}
			else if (piece.Type.Equals(BoardPieceType.Collectible))
			{
				_pieceText.text = "Collectible";
			}
			else
			{
				_pieceText.text = piece.Type.ToString();
			}
		}
	}
}
