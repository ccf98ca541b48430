namespace Calrorio.DataConnection.Model
{
	/// <summary>
	/// Most values match HTTP status codes; OfflineLoadingFailed uses -1.
	/// </summary>
	public enum ErrorCode{NoInternetError = 404,Exception = 405, Unauthorized = 401,BadRequest = 400,ConflictError = 409, InvalidData = 422, TooManyRequests = 429, ServerError = 500, OfflineLoadingFailed=-1 }
}
