/*
 * Declares the COM-visible contract that KNmHsupa implements for login, generic calls, SQL
 * execution and the other service operations. Arguments that carry data are typed object so COM
 * callers can pass variant arrays, which the implementation casts to object[].
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;

namespace KNmHsupaBD
{
    [ComVisible(true)]
    [GuidAttribute("A5B61CF9-5E1C-45DA-96CB-37ACB4637682")]
    public interface IAppServerApi
    {
        void Set_Appserver(string servidor, string servicio);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }
}
