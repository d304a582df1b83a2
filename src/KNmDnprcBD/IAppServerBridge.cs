/*
 * Declares, under a fixed GUID, the session and utility operations a COM client can call. Array
 * data is typed as object so it crosses COM as a variant, and the implementation casts it to
 * object[].
 */
using System;
using System.Runtime.InteropServices;

namespace KNmDnprcBD
{
    [ComVisible(true)]
    [GuidAttribute("B362199A-9A03-4173-B74E-D123F64C810C")]
    public interface IAppServerBridge
    {
        /// <summary>
        /// Must be called before the other operations, because the implementation builds its
        /// service channel here.
        /// </summary>
        void Set_Appserver(string direccion, string servicio);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN,out object pDataOUT, out string pStError);
    }
}
