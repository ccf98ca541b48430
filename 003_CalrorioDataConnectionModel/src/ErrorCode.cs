/*
 * Error codes in which several names share one value as aliases. For example, notfound, NotFound
 * and NoInternetError are all 404, so they compare equal and cannot appear as separate case labels
 * in one switch.
 */
namespace Calrorio.DataConnection.Model
{
	public enum ErrorCode{NoInternetError = 404,Exception = 405, Unauthorized = 401,BadRequest = 400,ConflictError = 409, InvalidData = 422, TooManyRequests = 429, ServerError = 500, OfflineLoadingFailed=-1,
		incomplete = BadRequest, noaccess = Unauthorized, alreadyFound = ConflictError, notfound = NoInternetError, NotFound = NoInternetError, unprocessable = InvalidData, toomanyrequests = TooManyRequests, internalError = ServerError, wrongdatatype = Exception,
		DESERIALIZATION_FAILED = 1001, SERILIZATION_FAIL = 1002, NOT_LOGGED_IN = 1003, AUTHENTICATION_FAILED = 1004, iap_OnInitializeFailed = 1005 }
}
