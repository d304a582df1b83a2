// Stand-in for the Kactus application server, which can't be had here. It hosts the contract
// IKNmDnprcWCF at net.tcp://ADDRESS/SERVICE, one instance per session, and answers each call
// from its input or from the records that earlier calls stored in this process.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Text;
using System.Threading;
using KNmDnprcBD.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KNmDnprcWCF : IKNmDnprcWCF
    {
        // company -> provider -> records, shared by all sessions
        private static Dictionary<string, Dictionary<string, List<string>>> g_registros = new Dictionary<string, Dictionary<string, List<string>>>();
        private string g_usuario;
        private string g_empresa = "";

        public static void Main(string[] args)
        {
            AbrirServidor(args[0], args[1]);
            Console.WriteLine("Servidor en net.tcp://" + args[0] + "/" + args[1]);
            Thread.Sleep(Timeout.Infinite);
        }

        public static ServiceHost AbrirServidor(string direccion, string servicio)
        {
            ServiceHost host = new ServiceHost(typeof(KNmDnprcWCF));
            host.AddServiceEndpoint(typeof(IKNmDnprcWCF), new NetTcpBinding(SecurityMode.Transport), "net.tcp://" + direccion + "/" + servicio);
            host.Open();
            return host;
        }

        private void Registrar(string pStLlamada)
        {
            Console.WriteLine(pStLlamada + " (" + g_usuario + ")");
            if (g_usuario == null)
                throw new FaultException(pStLlamada + ": no hay login en esta sesión");
        }

        private List<string> Registros(string ProviderName)
        {
            if (!g_registros.ContainsKey(g_empresa))
                g_registros[g_empresa] = new Dictionary<string, List<string>>();
            if (!g_registros[g_empresa].ContainsKey(ProviderName))
                g_registros[g_empresa][ProviderName] = new List<string>();
            return g_registros[g_empresa][ProviderName];
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Console.WriteLine("ProgramLogin " + pDataIN[0]);
            pDataOUT = null;
            if (Convert.ToString(pDataIN[0]) == "")
            {
                pStError = "Usuario vacío";
                return 1;
            }
            g_usuario = Convert.ToString(pDataIN[0]);
            pDataOUT = new object[] { g_usuario };
            pStError = "";
            return 0;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Registrar("AsignaEmpresa");
            g_empresa = Convert.ToString(pDataIN[0]);
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Registrar("AS_ApplyUpdates " + ProviderName);
            string pStDelta = Delta is byte[] ? Encoding.UTF8.GetString((byte[])Delta) : Convert.ToString(Delta);
            lock (g_registros) Registros(ProviderName).Add(pStDelta);
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Registrar("AS_GetRecords " + ProviderName);
            lock (g_registros)
            {
                List<string> pRegistros = Registros(ProviderName);
                if (Count >= 0) pRegistros = pRegistros.Take(Count).ToList();
                RecsOut = pRegistros.Count;
                return string.Join("\n", pRegistros);
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Registrar("AS_RowRequest " + ProviderName);
            lock (g_registros) return Registros(ProviderName)[Convert.ToInt32(Row)];
        }

        public object AS_GetProviderNames()
        {
            Registrar("AS_GetProviderNames");
            lock (g_registros)
            {
                if (!g_registros.ContainsKey(g_empresa)) return "";
                return string.Join(",", g_registros[g_empresa].Where(p => p.Value.Count > 0).Select(p => p.Key));
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Registrar("AS_GetParams " + ProviderName);
            lock (g_registros) return Registros(ProviderName).Count;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Registrar("AS_DataRequest " + ProviderName);
            return string.Join(",", Data);
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Registrar("AS_Execute " + ProviderName + " " + CommandText);
            if (CommandText != "DELETE")
                throw new FaultException("Comando no soportado: " + CommandText);
            lock (g_registros)
            {
                Params = Registros(ProviderName).Count;
                Registros(ProviderName).Clear();
            }
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Registrar("Generic");
            pDataOUT = pDataIN.ToArray();
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Registrar("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Registrar("ActualizarSalidas " + pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Registrar("BuscarPathProgramaArreglo");
            pDataOUT = pArrPrograma.Select(p => (object)Path.Combine(AppDomain.CurrentDomain.BaseDirectory, p + ".exe")).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Registrar("GenerarRMT");
            return pDataIN.Length;
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Registrar("EjecutarSQL " + pDataIN[0]);
            pDataOUT = null;
            if (Convert.ToString(pDataIN[0]) == "")
            {
                pStError = "Sentencia vacía";
                return 1;
            }
            pDataOUT = new object[] { pDataIN[0], g_usuario };
            pStError = "";
            return 0;
        }
    }
}
