/*
 * Contract that saves one user's book data for a language and returns the saved data. It can also
 * fetch every entry along with an extra string.
 */
using Calrorio.DataConnection.Model;
using System;
using static Calrorio.DataConnection.Translations;
namespace Calrorio.DataConnection.API
{
    public interface IBookUserDataEndpoint
    {
        void SaveBookUserData(Action<BookUserData, Lang> callback, ErrorMessage errorCallback, Lang language, string userId, BookUserData data);
        void GetItems(Action<BookUserData[], string> callback, ErrorMessage errorCallback);
    }
}
