/*
 * Base result of one game session on a book page, with string constants naming game types. Its
 * virtual Copy is overridden by subclasses, which return their own type and add their own
 * counters.
 */
using System;
using UnityEngine;

namespace Calrorio.DataConnection.Model
{
	[Serializable]
	public class GamePlayResult : BooksUserSpecificData
	{
		public const string FlashCards = "flashcards";
		public const string Labelling = "labelling";
		public const string Wordordering = "wordordering";
		public const string Draganddrop = "draganddrop";
		public const string Maze = "maze";
		public const string Memorygame = "memorygame";
		public const string Wordfinder = "wordfinder";
		public const string Quiz = "quiz";
		public const string Dragtogroup = "dragtogroup";
		public const string Textcompletion = "textcompletion";
		public const string Listening = "listening";
		public const string Photo_album = "photo_album";
		public const string Coloring_book = "coloring_book";
		public const string labellingwithwrong = "labellingwithwrong";

		public DateTime beginsAt;
		public float duration;
		public string gameTypeId;
		public string readerId;
		public int pageNumber;
		public bool status;


		/// <summary>
		/// Copies each field into a new GamePlayResult. Every subclass override lists these same
		/// fields again, so a field added here must also be added to each override or it is lost on
		/// copying.
		/// </summary>
		public virtual GamePlayResult Copy()
		{
			var result = new GamePlayResult
			{
				beginsAt = beginsAt,
				duration = duration,
				gameTypeId = gameTypeId,
				readerId = readerId,
				pageNumber = pageNumber,
				status = status,
				bookId = bookId
			};

			return result;
		}
	}

}
