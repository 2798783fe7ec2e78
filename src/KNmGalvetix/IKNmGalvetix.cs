/*
 * Declares the COM-visible contract that KNmGalvetix exposes to COM clients under a fixed GUID.
 * Array data crosses the boundary typed as object and is converted to object[] inside the class
 * before reaching the service.
 */
using System;

using System.Runtime.InteropServices;

namespace KNmGalvetixBD
{
    [ComVisible(true)]
    [Guid("87BE0F24-F80D-4B03-8D35-291FEF822A15")]
    public interface IKNmGalvetix
    {
        /// <summary>
        /// Must be called before any other member, because it creates the service channel that all
        /// of them use.
        /// </summary>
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
