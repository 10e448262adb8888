// Stand-in: the Midas.IAppServer interface that the desktop client's type library gives,
// with the seven members that KNmHsupa implements and nothing more.
namespace Midas
{
    /// <summary>
    /// The application-server interface through which the desktop client asks for and applies data.
    /// </summary>
    public interface IAppServer
    {
        object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData);
        object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData);
        object AS_DataRequest(string ProviderName, object Data);
        object AS_GetProviderNames();
        object AS_GetParams(string ProviderName, ref object OwnerData);
        object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData);
        void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData);
    }
}
