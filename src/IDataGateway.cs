/*
 * Declares the COM-visible set of application calls, apart from the dataset-provider calls:
 * setting the server address, logging in, and operations that pass variant arrays, strings and
 * dates to the server. KNmDiafa implements it by forwarding each call to a WCF channel.
 */
using Midas;
using System.Runtime.InteropServices;
using System;

namespace KNmDiafaBD
{
    [Guid("A505B566-91C2-43FE-9687-970969727BEA")]
    [ComVisible(true)]
    public interface IDataGateway
    {
        void Set_Appserver(string host, string port);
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
