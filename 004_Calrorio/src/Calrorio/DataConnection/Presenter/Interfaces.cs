using System.Collections.Generic;

namespace Calrorio.DataConnection.Presenter
{
    /// <summary>
    /// A query's result as the presenters read it: named properties and child items.
    /// </summary>
    public interface IUIModel
    {
        T GetPropertyValue<T>(string propertyName);
        List<IUIModel> GetItems();
    }

    /// <summary>
    /// Marks a model whose items are of type T.
    /// </summary>
    public interface IUIModelList<T> : IUIModel where T : IUIModel
    {
    }

    /// <summary>
    /// Gives a query name and its parameters to a submit (or to a screen's load).
    /// </summary>
    public interface IPresenterParamSource
    {
        KeyValuePair<string, Dictionary<string, System.Object>> GetParams();
    }

    /// <summary>
    /// A presenter whose parameters are added to its screen's queries on every load.
    /// </summary>
    public interface IPermanentParamSource
    {
        KeyValuePair<string, Dictionary<string, System.Object>> GetParams();
    }

    /// <summary>
    /// A request model told how its process ended, after the result modal.
    /// </summary>
    public interface IProcess
    {
        void OnSuccess(ProcessResponseCode responseCode);
        void OnError(ProcessResponseCode responseCode);
    }

    /// <summary>
    /// The tables the loader can wait for.
    /// </summary>
    public enum LoaderTableType
    {
        Book,
        BookUserData,
        Config
    }

    /// <summary>
    /// Outcomes of the processes: success codes from 200, errors from 400 (ProcessResponseCode).
    /// </summary>
    public enum EProcessResponseCode
    {
        SuccessLogin = 200,
        SuccessLoginCode,
        SuccessPasswordRecovery,
        SuccessRegAdult,
        SuccessRegChild,
        SuccessSaveAdult,
        SuccessSaveAdultPassword,
        SuccessSaveChild,
        SuccessDeleteChild,
        SuccessAvatarPick,
        SuccessTopicPick,
        SuccessSendLexileResults,
        SuccessStartTrial,

        Error = 400,
        ErrorLogin,
        ErrorLoginCode,
        ErrorPasswordRecovery,
        ErrorRegAdult,
        ErrorRegAdultFieldName,
        ErrorRegAdultFieldEmail,
        ErrorRegAdultFieldPassword,
        ErrorRegAdultFieldSchool,
        ErrorRegChild,
        ErrorRegChildFieldName,
        ErrorRegChildFieldUserName,
        ErrorRegChildFieldPassword,
        ErrorRegChildFieldBirthYear,
        ErrorSaveAdult,
        ErrorSaveAdultFieldName,
        ErrorSaveAdultFieldNewPassword,
        ErrorSaveAdultFieldOldPassword,
        ErrorSaveAdultPasswordMismatch,
        ErrorSaveChild,
        ErrorSaveChildFieldName,
        ErrorSaveChildFieldUsername,
        ErrorSaveChildFieldPassword,
        ErrorSaveChildFieldBirthYear,
        ErrorDeleteChild,
        ErrorAvatarPick,
        ErrorTopicPick,
        ErrorSendLexileResults,
        ErrorStartTrial
    }
}
