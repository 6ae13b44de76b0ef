/*
 * Hosts AppServerStandIn in the test process and drives KSoMedco against it through the desktop
 * client's call order: Set_Appserver, ProgramLogin, then the call under test. xUnit builds a new
 * instance for each test, so the constructor opens a fresh host on a free loopback port and
 * Dispose tears it down. ReiniciarServidor reopens the host on the same port to drop every
 * session, which the reconnection tests rely on. Failures are checked through the COMException
 * messages that KSoMedco raises.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.ServiceModel.Dispatcher;
using AppServer;
using Xunit;

namespace KSoMedcoBD.Tests
{
    /// <summary>
    /// Each test hosts the stand-in server on a free localhost port and drives KSoMedco as the
    /// desktop client does: Set_Appserver, then ProgramLogin.
    /// </summary>
    public class KSoMedcoTests : IDisposable
    {
        /// <summary>
        /// The text expected after the exception type name when a call hits a dropped session and
        /// does not retry.
        /// </summary>
        private const string Inactividad = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        private readonly string Puerto;
        private ServiceHost Host;
        private readonly KSoMedco Medco = new KSoMedco();

        public KSoMedcoTests()
        {
            // Port 0 lets the OS pick a free port. The listener is stopped right after its port is
            // read, leaving the port for the service host.
            TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            Puerto = ((IPEndPoint)libre.LocalEndpoint).Port.ToString();
            libre.Stop();
            Host = AppServerStandIn.Abrir(Puerto);
        }

        public void Dispose()
        {
            Detener();
        }

        /// <summary>
        /// Aborts the host, dropping its sessions. Its listeners are closed first: Mono's net.tcp
        /// listener, aborted while open, can raise on its accept thread and end the process.
        /// </summary>
        private void Detener()
        {
            foreach (ChannelDispatcherBase despachador in Host.ChannelDispatchers)
                despachador.Listener.Close();
            Host.Abort();
        }

        /// <summary>
        /// Set_Appserver runs before every login, so each login targets this test's port.
        /// </summary>
        private int Login(string usuario, out object datos, out string error)
        {
            Medco.Set_Appserver("localhost", Puerto);
            return Medco.ProgramLogin(new object[] { usuario }, out datos, out error);
        }

        private void Login()
        {
            object datos;
            string error;
            Assert.Equal(0, Login("pedro", out datos, out error));
        }

        /// <summary>Drops every open session, as a restarted application server does.</summary>
        private void ReiniciarServidor()
        {
            Detener();
            Host = AppServerStandIn.Abrir(Puerto);
        }

        [Fact]
        public void ProgramLogin_ConectaEIniciaSesion()
        {
            object datos;
            string error;
            Assert.Equal(0, Login("pedro", out datos, out error));
            Assert.Equal(new object[] { "pedro" }, (object[])datos);
        }

        [Fact]
        public void ProgramLogin_Rechazado_DevuelveCodigoYTextoDelServidor()
        {
            object datos;
            string error;
            Assert.Equal(1, Login("", out datos, out error));
            Assert.Equal("Usuario no informado", error);
        }

        [Fact]
        public void LecturaDeProveedor_GetRecordsGetProviderNamesGetParams()
        {
            Login();
            object owner = "";
            int errores, registros;
            // This stores "fila 1" under "Lectura" first; AS_GetRecords faults for a provider it
            // has not stored.
            Medco.AS_ApplyUpdates("Lectura", "fila 1", -1, out errores, ref owner);
            object parametros = new object[] { "a", 2 };
            Assert.Equal("fila 1", Medco.AS_GetRecords("Lectura", -1, out registros, 0, "select", ref parametros, ref owner));
            Assert.Equal(1, registros);
            Assert.Equal("CommandText=select Params=['a',2]", owner);
            // Provider names live in a static dictionary that survives host restarts and other
            // tests in the same process. The list can therefore hold more names, which is why the
            // test checks membership rather than equality.
            Assert.Contains("Lectura", ((string)Medco.AS_GetProviderNames()).Split(','));
            Assert.Equal("Params de Lectura", Medco.AS_GetParams("Lectura", ref owner));
        }

        [Fact]
        public void EscrituraDeProveedor_ApplyUpdatesDevuelveDBNullYExecute()
        {
            Login();
            object owner = "";
            int errores;
            Assert.Same(DBNull.Value, Medco.AS_ApplyUpdates("Escritura", "delta", -1, out errores, ref owner));
            Assert.Equal(0, errores);
            object parametros = "";
            Medco.AS_Execute("Escritura", "delete", ref parametros, ref owner);
            Assert.Equal("Escritura ejecuto delete", owner);
        }

        [Fact]
        public void PeticionesDeProveedor_DataRequestYRowRequest()
        {
            Login();
            object owner = "";
            Assert.Equal("Clientes ['x',3]", Medco.AS_DataRequest("Clientes", new object[] { "x", 3 }));
            Assert.Equal("Clientes fila 4 tipo 2", Medco.AS_RowRequest("Clientes", 4, 2, ref owner));
        }

        [Fact]
        public void Generic_DevuelveLaRespuestaDelServidor()
        {
            Login();
            object salida;
            Assert.Equal(2, Medco.Generic(new object[] { "consulta", 7 }, out salida));
            Assert.Equal(new object[] { "consulta", 7 }, (object[])((object[])salida)[0]);
        }

        [Fact]
        public void BuscarFechaServidor_DevuelveLaFechaDelServidor()
        {
            Medco.Set_Appserver("localhost", Puerto);
            Assert.InRange(Medco.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidas_RegistraLaSalidaEnElServidor()
        {
            Login();
            TextWriter consola = Console.Out;
            StringWriter salida = new StringWriter();
            Console.SetOut(salida);
            try
            {
                Medco.ActualizarSalidas("NOMINA");
            }
            finally
            {
                Console.SetOut(consola);
            }
            Assert.Contains("Salida del programa NOMINA por pedro", salida.ToString());
        }

        [Fact]
        public void BuscarPathProgramaArreglo_DevuelveLosPaths()
        {
            Login();
            object salida;
            Medco.BuscarPathProgramaArreglo(new object[] { "NOMINA" }, "-a", "ADM", "pedro", out salida);
            Assert.Equal(new object[] { "ADM/pedro/NOMINA.exe -a" }, (object[])salida);
        }

        [Fact]
        public void GenerarRMT_DevuelveLaRespuestaDelServidor()
        {
            Login();
            Assert.Equal(3, Medco.GenerarRMT(new object[] { "RMT", 2026, 12 }));
        }

        [Fact]
        public void AsignaEmpresa_QuedaEnLaSesion()
        {
            Login();
            Medco.AsignaEmpresa(new object[] { "EMP01" });
            object salida;
            Medco.Generic(new object[] { "" }, out salida);
            Assert.Equal("EMP01", ((object[])salida)[1]);
        }

        [Fact]
        public void EjecutarSQL_DevuelveElResultado()
        {
            Login();
            object salida;
            string error;
            Assert.Equal(0, Medco.EjecutarSQL(new object[] { "update t set a = 1" }, out salida, out error));
            Assert.Equal(new object[] { "update t set a = 1" }, (object[])salida);
        }

        [Fact]
        public void ConexionPerdida_GetRecordsApplyUpdatesYEjecutarSQLReconectanYRepitenElLogin()
        {
            // After each restart the new session has no user, yet each call below succeeds. This
            // means KSoMedco reconnected and repeated the login for these three calls. "datos" is
            // still readable because the provider dictionary is static.
            Login();
            object owner = "", parametros = "", salida;
            int errores, registros;
            string error;
            Medco.AS_ApplyUpdates("Reconexion", "datos", -1, out errores, ref owner);
            ReiniciarServidor();
            Assert.Equal("datos", Medco.AS_GetRecords("Reconexion", -1, out registros, 0, "", ref parametros, ref owner));
            ReiniciarServidor();
            Assert.Same(DBNull.Value, Medco.AS_ApplyUpdates("Reconexion", "otros", -1, out errores, ref owner));
            ReiniciarServidor();
            Assert.Equal(0, Medco.EjecutarSQL(new object[] { "select 1" }, out salida, out error));
        }

        [Fact]
        public void ConexionPerdida_GenericAS_ExecuteYBuscarFechaServidorNoReintentan()
        {
            object salida, parametros = "", owner = "";
            Action[] llamadas =
            {
                () => Medco.Generic(new object[] { 1 }, out salida),
                () => Medco.AS_Execute("P", "x", ref parametros, ref owner),
                () => Medco.BuscarFechaServidor(),
            };
            // Under Mono a call on a session that the server dropped ends in a TimeoutException.
            string[] textos = { "System.TimeoutException", "System.TimeoutException", "System.TimeoutException  " };
            // Every pass logs in and then restarts the server, so each call meets a dropped
            // session. The expected message is the exception type name followed by Inactividad;
            // the third entry has two spaces between them and the first two have none.
            for (int i = 0; i < llamadas.Length; i++)
            {
                Login();
                ReiniciarServidor();
                Assert.Equal(textos[i] + Inactividad, Assert.Throws<COMException>(llamadas[i]).Message);
            }
        }

        [Fact]
        public void ErroresDelServicio_LleganComoCOMExceptionConSuTexto()
        {
            // No ProgramLogin here, so the server faults on the missing user, and the COMException
            // message is exactly the fault text.
            Medco.Set_Appserver("localhost", Puerto);
            object salida;
            string error;
            Assert.Equal("La sesion no tiene usuario: ejecute ProgramLogin primero",
                Assert.Throws<COMException>(() => Medco.Generic(new object[] { 1 }, out salida)).Message);
            // A plain string passed where an array is expected must surface as a COMException
            // whose text starts with the InvalidCastException type name and two spaces. For
            // ProgramLogin, the failure must not mention InvalidCastException.
            Assert.StartsWith("System.InvalidCastException  ",
                Assert.Throws<COMException>(() => Medco.EjecutarSQL("select 1", out salida, out error)).Message);
            Assert.DoesNotContain("InvalidCastException",
                Assert.Throws<COMException>(() => Medco.ProgramLogin("pedro", out salida, out error)).Message);
        }

        [Fact]
        public void AS_GetRecords_AdaptaParamsYCommandText()
        {
            Login();
            object owner = "";
            int errores, registros;
            Medco.AS_ApplyUpdates("Adaptacion", "datos", -1, out errores, ref owner);
            // DBNull Params must reach the server as [''] and a null CommandText as empty. A lone
            // 5 must be wrapped as [5], and afterwards the caller's parametros must read "".
            object parametros = DBNull.Value;
            Medco.AS_GetRecords("Adaptacion", -1, out registros, 0, null, ref parametros, ref owner);
            Assert.Equal("CommandText= Params=['']", owner);
            parametros = 5;
            Medco.AS_GetRecords("Adaptacion", -1, out registros, 0, "x", ref parametros, ref owner);
            Assert.Equal("CommandText=x Params=[5]", owner);
            Assert.Equal("", parametros);
        }

        [Fact]
        public void DataRequestYGeneric_DBNullLlegaComoArregloConTextoVacio()
        {
            Login();
            // A DBNull passed as the data argument must arrive at the server as an array holding
            // one empty string; Generic therefore returns a length of 1.
            Assert.Equal("Clientes ['']", Medco.AS_DataRequest("Clientes", DBNull.Value));
            object salida;
            Assert.Equal(1, Medco.Generic(DBNull.Value, out salida));
            Assert.Equal(new object[] { "" }, (object[])((object[])salida)[0]);
        }

        [Fact]
        public void Dispose_CierraElCanal()
        {
            Login();
            // After Dispose, any call must fail with a COMException whose message starts with the
            // ObjectDisposedException type name.
            Medco.Dispose();
            object salida;
            Assert.StartsWith("System.ObjectDisposedException",
                Assert.Throws<COMException>(() => Medco.Generic(new object[] { 1 }, out salida)).Message);
        }
    }
}
