using System;

namespace Calrorio.DataConnection.Model
{
	/// <summary>
	/// Base of every stored model item: the server's id.
	/// </summary>
	[Serializable]
	public class DatabaseItem
	{
		public string id;
	}

	/// <summary>
	/// An item that belongs to one user (an adult or a child).
	/// </summary>
	[Serializable]
	public class UserSpecificData : DatabaseItem
	{
		public string userId;
	}

	/// <summary>
	/// An item that belongs to one user and one book.
	/// </summary>
	[Serializable]
	public class BooksUserSpecificData : UserSpecificData
	{
		public string bookId;
	}
}
