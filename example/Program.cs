// The desktop client's part, without COM: it creates KSoMedco and makes each call once.
// Usage: mono Example.exe [usuario] [host] [puerto]
using System;
using System.Linq;
using System.Runtime.InteropServices;
using KSoMedcoBD;

namespace Example
{
    public static class Program
    {
        /// <summary>
        /// Formats a call result for printing by turning nested object arrays into bracketed,
        /// comma-joined text and null into "null". For example, new object[] { "a", new object[] {
        /// 1 } } prints as "[a,[1]]".
        /// </summary>
        private static string Texto(object o)
        {
            return o is object[] ? "[" + string.Join(",", ((object[])o).Select(Texto)) + "]" : o == null ? "null" : o.ToString();
        }

        /// <summary>
        /// Prints the name with the formatted result. A COMException is caught and printed, so one
        /// failing call does not stop the calls after it. Any other exception ends Main before
        /// medco.Dispose runs.
        /// </summary>
        private static void Llamar(string nombre, Func<object> llamada)
        {
            try
            {
                Console.WriteLine(nombre + ": " + Texto(llamada()));
            }
            catch (COMException ex)
            {
                Console.WriteLine(nombre + ": COMException " + ex.Message);
            }
        }

        public static void Main(string[] args)
        {
            string usuario = args.Length > 0 ? args[0] : "";
            KSoMedco medco = new KSoMedco();
            // A missing host or port argument falls back to localhost and 8523.
            medco.Set_Appserver(args.Length > 1 ? args[1] : "localhost", args.Length > 2 ? args[2] : "8523");

            object datosLogin = null;
            string error = null;
            // ProgramLogin runs first because AppServerStandIn refuses every provider and program
            // call it receives until the session has a user. The '+' operands are evaluated left
            // to right, so datosLogin and error already hold the out values when they are
            // formatted.
            Llamar("ProgramLogin", () => medco.ProgramLogin(new object[] { usuario }, out datosLogin, out error) + " " + Texto(datosLogin) + " " + error);

            // owner is passed by ref to several calls below, so each call starts from whatever the
            // previous call left in it.
            object owner = "";
            int errores = 0, registros = 0;
            object parametros = "sucursal";
            // AS_ApplyUpdates stores "cliente 1" under "Clientes" on AppServerStandIn, which
            // answers AS_GetRecords only for a provider stored this way. Without this call,
            // AS_GetRecords would fault with "Proveedor desconocido".
            Llamar("AS_ApplyUpdates", () => medco.AS_ApplyUpdates("Clientes", "cliente 1", -1, out errores, ref owner) + " errores " + errores);
            Llamar("AS_GetProviderNames", () => medco.AS_GetProviderNames());
            Llamar("AS_GetRecords", () => medco.AS_GetRecords("Clientes", -1, out registros, 0, "select * from clientes", ref parametros, ref owner) + " " + registros + " " + owner);
            Llamar("AS_GetParams", () => medco.AS_GetParams("Clientes", ref owner));
            Llamar("AS_DataRequest", () => medco.AS_DataRequest("Clientes", new object[] { "dato" }));
            Llamar("AS_RowRequest", () => medco.AS_RowRequest("Clientes", 1, 0, ref owner));
            // AS_Execute returns nothing, so the lambda returns owner, which the server fills
            // through ref. p is a fresh local for the Params slot.
            Llamar("AS_Execute", () => { object p = ""; medco.AS_Execute("Clientes", "delete from clientes", ref p, ref owner); return owner; });

            // Void calls return "hecho" so that Llamar has something to print.
            Llamar("AsignaEmpresa", () => { medco.AsignaEmpresa(new object[] { "EMP01" }); return "hecho"; });
            object salida = null;
            Llamar("Generic", () => medco.Generic(new object[] { "consulta", 7 }, out salida) + " " + Texto(salida));
            Llamar("BuscarFechaServidor", () => medco.BuscarFechaServidor());
            Llamar("BuscarPathProgramaArreglo", () => { medco.BuscarPathProgramaArreglo(new object[] { "NOMINA" }, "-a", "ADM", usuario, out salida); return salida; });
            Llamar("GenerarRMT", () => medco.GenerarRMT(new object[] { "RMT", 2026 }));
            Llamar("EjecutarSQL", () => medco.EjecutarSQL(new object[] { "update clientes set activo = 1" }, out salida, out error) + " " + Texto(salida) + " " + error);
            Llamar("ActualizarSalidas", () => { medco.ActualizarSalidas("NOMINA"); return "hecho"; });
            medco.Dispose();
        }
    }
}
