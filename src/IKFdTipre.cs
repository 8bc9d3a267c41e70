/*
 * COM-visible contract that KFdTipre implements for COM clients. Its parameters are untyped
 * objects, which KFdTipre casts to object arrays before forwarding each call to the remote
 * service.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;

namespace KFdTipreBD
{
    [Guid("EC5E1118-37CF-40FA-A4F8-05F14DBE166A")]
    [ComVisibleAttribute(true)]
    public interface IKFdTipre
    {
        /// <summary>
        /// Must be called before any other member, since it creates the channel the other members
        /// use.
        /// </summary>
        void Set_Appserver(string valueA, string valueB);
        Int32 ProgramLogin(System.Object p_data_in, out System.Object p_data_out, out System.String p_txtError);
        Int32 Generic(System.Object pDataIN, out System.Object pDataOUT);
        System.DateTime BuscarFechaServidor();
        void ActualizarSalidas(System.String pStCodProg);
        void BuscarPathProgramaArreglo(System.Object pArrPrograma, System.String pStParams, System.String pStTipUsua, System.String pStCodUsua, out System.Object pDataOUT);
        Int32 GenerarRMT(System.Object pDataIN);
        void AsignaEmpresa(System.Object pDataIN);
        Int32 EjecutarSQL(System.Object pDataIN, out System.Object pDataOUT, out System.String pStError);
    }
   
}
