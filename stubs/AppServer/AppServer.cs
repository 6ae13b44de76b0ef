// Stand-in for the application server behind IKSoMedcoWCF, which is another program. It answers
// only from each call's input and from what earlier calls stored, so KSoMedco can be run here.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using KSoMedcoBD.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServerStandIn : IKSoMedcoWCF
    {
        /// <summary>Provider data, by provider name, for the server's life.</summary>
        private static readonly Dictionary<string, object> Proveedores = new Dictionary<string, object>();

        private string Usuario;
        private string Empresa;

        public static void Main(string[] args)
        {
            string puerto = args.Length > 0 ? args[0] : "8523";
            ServiceHost host = Abrir(puerto);
            Console.WriteLine("AppServer escuchando en " + host.BaseAddresses[0]);
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
        }

        public static ServiceHost Abrir(string puerto)
        {
            ServiceHost host = new ServiceHost(typeof(AppServerStandIn), new Uri("net.tcp://localhost:" + puerto + "/" + typeof(IKSoMedcoWCF).Name));
            host.AddServiceEndpoint(typeof(IKSoMedcoWCF), new NetTcpBinding(SecurityMode.None), "");
            host.Open();
            return host;
        }

        private void ExigirUsuario()
        {
            if (Usuario == null)
                throw new FaultException("La sesion no tiene usuario: ejecute ProgramLogin primero");
        }

        private static string Describir(object[] arr)
        {
            return "[" + string.Join(",", arr.Select(o => o is object[] ? Describir((object[])o) : o is string ? "'" + o + "'" : Convert.ToString(o))) + "]";
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = null;
            string usuario = pDataIN != null && pDataIN.Length > 0 ? Convert.ToString(pDataIN[0]) : "";
            if (usuario == "")
            {
                pStError = "Usuario no informado";
                return 1;
            }
            Usuario = usuario;
            pDataOUT = new object[] { Usuario };
            pStError = "";
            return 0;
        }

        public DateTime BuscarFechaServidor()
        {
            return DateTime.Now;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            ExigirUsuario();
            Empresa = Convert.ToString(pDataIN[0]);
            Console.WriteLine("Empresa " + Empresa + " asignada a " + Usuario);
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            ExigirUsuario();
            Console.WriteLine("Salida del programa " + pStCodProg + " por " + Usuario);
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            ExigirUsuario();
            pDataOUT = new object[] { pDataIN, Empresa };
            return pDataIN.Length;
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            ExigirUsuario();
            pDataOUT = pArrPrograma.Select(p => (object)(pStTipUsua + "/" + pStCodUsua + "/" + p + ".exe " + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            ExigirUsuario();
            return pDataIN.Length;
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            ExigirUsuario();
            pDataOUT = pDataIN;
            pStError = "";
            if (pDataIN.Length == 0 || Convert.ToString(pDataIN[0]).Trim() == "")
            {
                pStError = "Sentencia SQL vacia";
                return 1;
            }
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            ExigirUsuario();
            lock (Proveedores)
                Proveedores[ProviderName] = Delta;
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            ExigirUsuario();
            object datos;
            lock (Proveedores)
                if (!Proveedores.TryGetValue(ProviderName, out datos))
                    throw new FaultException("Proveedor desconocido: " + ProviderName);
            RecsOut = 1;
            OwnerData = "CommandText=" + (CommandText ?? "(null)") + " Params=" + Describir(Params);
            return datos;
        }

        public object AS_GetProviderNames()
        {
            ExigirUsuario();
            lock (Proveedores)
                return string.Join(",", Proveedores.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            ExigirUsuario();
            return "Params de " + ProviderName;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            ExigirUsuario();
            return ProviderName + " " + Describir(Data);
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            ExigirUsuario();
            return ProviderName + " fila " + Row + " tipo " + RequestType;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            ExigirUsuario();
            OwnerData = ProviderName + " ejecuto " + CommandText;
        }
    }
}
