// Stand-in for the application server's service: providers whose rows it holds in memory, a
// session that keeps the user and the company, and operations that echo or count what they get.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Text;
using KSoGalritiaBD.ServiceReference;

namespace KSoGalritiaWCF
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KSoGalritiaWCF : IKSoGalritiaWCF
    {
        // Shared by every session. A data packet is the rows as UTF-8 lines.
        private static readonly Dictionary<string, List<string>> proveedores = new Dictionary<string, List<string>>
        {
            { "Clientes", new List<string> { "1;Ana", "2;Luis", "3;Marta" } },
            { "Productos", new List<string> { "A;Lapiz" } }
        };
        private string usuario;
        private string empresa;

        private List<string> Proveedor(string nombre)
        {
            if (usuario == null)
                throw new FaultException("Debe ingresar antes de usar el proveedor " + nombre);
            List<string> filas;
            if (!proveedores.TryGetValue(nombre, out filas))
                throw new FaultException("No existe el proveedor " + nombre);
            return filas;
        }

        private static string Texto(object[] datos)
        {
            return datos.Length + ":" + string.Join("|", datos);
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            List<string> filas = Proveedor(ProviderName);
            lock (proveedores)
                filas.AddRange(Encoding.UTF8.GetString((byte[])Delta).Split('\n'));
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            List<string> filas = Proveedor(ProviderName);
            string[] leidas;
            lock (proveedores)
                leidas = filas.Take(Count < 0 ? filas.Count : Count).ToArray();
            RecsOut = leidas.Length;
            OwnerData = Texto(Params);
            return Encoding.UTF8.GetBytes(string.Join("\n", leidas));
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Proveedor(ProviderName);
            return Texto(Data);
        }

        public object AS_GetProviderNames()
        {
            return string.Join(",", proveedores.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Proveedor(ProviderName);
            return ProviderName + ":" + OwnerData;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Proveedor(ProviderName);
            OwnerData = RequestType;
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Proveedor(ProviderName);
            OwnerData = CommandText + " " + Params;
        }

        // Any password is taken: the user is what the session keeps.
        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string usu = Convert.ToString(pDataIN[0]);
            if (usu == "")
            {
                pDataOUT = new object[0];
                pStError = "Debe indicar el usuario";
                return 1;
            }
            usuario = usu;
            pDataOUT = new object[] { usuario };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            if (string.IsNullOrEmpty(pStCodProg))
                throw new FaultException("Debe indicar el programa");
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            pDataOUT = pArrPrograma.Select(p => (object)(pStTipUsua + "/" + pStCodUsua + "/" + p + " " + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            empresa = Convert.ToString(pDataIN[0]);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            if (empresa == null)
            {
                pDataOUT = new object[0];
                pStError = "No hay empresa asignada";
                return 1;
            }
            pDataOUT = new object[] { empresa }.Concat(pDataIN).ToArray();
            pStError = "";
            return 0;
        }
    }
}
