/*
 * Runs KNmDnprc against a KNmDnprcWCF host opened in this process. The constructor opens the host
 * on a fixed local port and points a new KNmDnprc at it, and Dispose closes both, so each test
 * gets a fresh session and host. Login, Aplicar and Leer wrap repeated calls and assert their
 * success values. Stored records sit in the host's static dictionary and outlast each host, so
 * each test that stores records uses its own provider name.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Text;
using AppServer;
using KNmDnprcBD;
using Xunit;

namespace KNmDnprcBD.Tests
{
    // Drives KNmDnprc as its COM caller does, against the stand-in server of stubs/AppServer.
    public class KNmDnprcTests : IDisposable
    {
        /// <summary>
        /// Every test binds this same port, so the previous test's host must be torn down in
        /// Dispose before the next constructor can open it.
        /// </summary>
        private const string Direccion = "127.0.0.1:8124";
        private const string Servicio = "KNmDnprcWCF";
        private ServiceHost g_host;
        private KNmDnprc g_servidor = new KNmDnprc();
        private object g_owner = null;

        public KNmDnprcTests()
        {
            g_host = KNmDnprcWCF.AbrirServidor(Direccion, Servicio);
            g_servidor.Set_Appserver(Direccion, Servicio);
        }

        public void Dispose()
        {
            g_servidor.Dispose();
            // Abort rather than Close: some tests abort or replace the host themselves, and Abort
            // on an already aborted host has no effect.
            g_host.Abort();
        }

        private void Login()
        {
            object pDataOUT;
            string pStError;
            // The server accepts any non-empty user and keeps it for the session, which every
            // later call needs; "ana" is what EjecutarSQL later echoes.
            Assert.Equal(0, g_servidor.ProgramLogin(new object[] { "ana", "secreto" }, out pDataOUT, out pStError));
        }

        private void Aplicar(string pStProveedor, string pStRegistro)
        {
            int pErrores;
            // The server returns null, and the assertion expects KNmDnprc to hand that back as
            // DBNull.Value.
            Assert.Equal(DBNull.Value, g_servidor.AS_ApplyUpdates(pStProveedor, Encoding.UTF8.GetBytes(pStRegistro), -1, out pErrores, ref g_owner));
            Assert.Equal(0, pErrores);
        }

        private object Leer(string pStProveedor, out int pRecsOut)
        {
            object pParams = DBNull.Value;
            // Count -1 skips the server's Take, so all of the provider's records in the current
            // company come back joined by newlines, and Params is expected back as an empty
            // string.
            object pResultado = g_servidor.AS_GetRecords(pStProveedor, -1, out pRecsOut, 0, null, ref pParams, ref g_owner);
            Assert.Equal("", pParams);
            return pResultado;
        }

        [Fact]
        public void ProgramLogin_DaElUsuario_YConUsuarioVacioElError()
        {
            object pDataOUT;
            string pStError;
            Assert.Equal(0, g_servidor.ProgramLogin(new object[] { "ana", "secreto" }, out pDataOUT, out pStError));
            Assert.Equal(new object[] { "ana" }, pDataOUT);
            Assert.Equal(1, g_servidor.ProgramLogin(new object[] { "", "secreto" }, out pDataOUT, out pStError));
            Assert.Equal("Usuario vacío", pStError);
            g_host.Abort();
            // With the host gone, login is expected to fail through return value 1 and a non-empty
            // pStError rather than an exception.
            Assert.Equal(1, g_servidor.ProgramLogin(new object[] { "ana", "secreto" }, out pDataOUT, out pStError));
            Assert.NotEmpty(pStError);
        }

        [Fact]
        public void AS_ApplyUpdates_YAS_GetRecords_DevuelvenLosRegistros()
        {
            Login();
            Aplicar("Empleados2", "uno");
            Aplicar("Empleados2", "dos");
            int pRecsOut;
            // "uno" then "dos" were stored, so the join is "uno\ndos" with RecsOut 2, and row 1
            // indexes the second record.
            Assert.Equal("uno\ndos", Leer("Empleados2", out pRecsOut));
            Assert.Equal(2, pRecsOut);
            Assert.Equal("dos", g_servidor.AS_RowRequest("Empleados2", 1, 0, ref g_owner));
        }

        [Fact]
        public void AS_GetProviderNames_YAS_GetParams_NombranElProveedor()
        {
            Login();
            Aplicar("Empleados3", "uno");
            // Contains rather than Equal, because the list names every provider with records in
            // the company, including those left by other tests.
            Assert.Contains("Empleados3", ((string)g_servidor.AS_GetProviderNames()).Split(','));
            Assert.Equal(1, g_servidor.AS_GetParams("Empleados3", ref g_owner));
        }

        [Fact]
        public void AS_DataRequest_YAS_Execute()
        {
            Login();
            // DBNull.Value as Data is expected to give an empty string, and an array its items
            // joined by commas.
            Assert.Equal("", g_servidor.AS_DataRequest("Empleados4", DBNull.Value));
            Assert.Equal("a,b", g_servidor.AS_DataRequest("Empleados4", new object[] { "a", "b" }));
            Aplicar("Empleados4", "uno");
            Aplicar("Empleados4", "dos");
            object pParams = null;
            g_servidor.AS_Execute("Empleados4", "DELETE", ref pParams, ref g_owner);
            // The server accepts only DELETE and puts the count of records it clears into Params:
            // 2, for "uno" and "dos".
            Assert.Equal(2, pParams);
        }

        [Fact]
        public void Generic_DevuelveLosDatosYSuCuenta()
        {
            Login();
            object pDataOUT;
            Assert.Equal(2, g_servidor.Generic(new object[] { "a", 7 }, out pDataOUT));
            Assert.Equal(new object[] { "a", 7 }, pDataOUT);
            // A single value that is not an array is expected to arrive as one item, so the
            // server's length count gives 1.
            Assert.Equal(1, g_servidor.Generic(DBNull.Value, out pDataOUT));
        }

        [Fact]
        public void BuscarFechaServidor_DaLaFechaDelServidor()
        {
            Login();
            // The server answers its own DateTime.Now on this machine, so a minute either way
            // covers call time.
            Assert.InRange(g_servidor.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidas_TrasElLogin()
        {
            Login();
            g_servidor.ActualizarSalidas("NM001");
        }

        [Fact]
        public void BuscarPathProgramaArreglo_DaUnaRutaPorPrograma()
        {
            Login();
            object pDataOUT;
            g_servidor.BuscarPathProgramaArreglo(new object[] { "NM001", "NM002" }, "", "", "", out pDataOUT);
            object[] pRutas = (object[])pDataOUT;
            Assert.Equal(2, pRutas.Length);
            // The server joins its base directory with the name plus .exe, so only the ending is
            // checked.
            Assert.EndsWith("NM001.exe", (string)pRutas[0]);
            Assert.EndsWith("NM002.exe", (string)pRutas[1]);
        }

        [Fact]
        public void GenerarRMT_CuentaLosDatos()
        {
            Login();
            Assert.Equal(3, g_servidor.GenerarRMT(new object[] { "a", "b", "c" }));
        }

        [Fact]
        public void AsignaEmpresa_SeparaLosRegistros()
        {
            Login();
            g_servidor.AsignaEmpresa(new object[] { "E1" });
            Aplicar("Empleados10", "uno");
            g_servidor.AsignaEmpresa(new object[] { "E2" });
            Aplicar("Empleados10", "dos");
            int pRecsOut;
            // Records are kept per company: "uno" went to E1 and "dos" to E2, so reading under E2
            // finds only "dos".
            Assert.Equal("dos", Leer("Empleados10", out pRecsOut));
        }

        [Fact]
        public void EjecutarSQL_DaLaSentenciaYElUsuario_YVaciaElError()
        {
            Login();
            object pDataOUT;
            string pStError;
            Assert.Equal(0, g_servidor.EjecutarSQL(new object[] { "SELECT 1" }, out pDataOUT, out pStError));
            Assert.Equal(new object[] { "SELECT 1", "ana" }, pDataOUT);
            Assert.Equal(1, g_servidor.EjecutarSQL(new object[] { "" }, out pDataOUT, out pStError));
            Assert.Equal("Sentencia vacía", pStError);
        }

        [Fact]
        public void TrasPerderLaSesion_ConectaYHaceLoginOtraVez()
        {
            Login();
            Aplicar("Empleados12", "uno");
            // Aborting the host ends the session that held the login. Reading "uno" from the new
            // host therefore works only if KNmDnprc reconnects and logs in again, and the record
            // survives because records are static.
            g_host.Abort();
            g_host = KNmDnprcWCF.AbrirServidor(Direccion, Servicio);
            int pRecsOut;
            Assert.Equal("uno", Leer("Empleados12", out pRecsOut));
            g_host.Abort();
            g_host = KNmDnprcWCF.AbrirServidor(Direccion, Servicio);
            object pDataOUT;
            string pStError;
            Assert.Equal(0, g_servidor.EjecutarSQL(new object[] { "SELECT 1" }, out pDataOUT, out pStError));
            // After a second restart, the echoed "ana" shows that the renewed session carries the
            // same user.
            Assert.Equal(new object[] { "SELECT 1", "ana" }, pDataOUT);
        }

        [Fact]
        public void SinLogin_FallaConElMensajeDelServidor()
        {
            // Without a login the server faults with "no hay login"; the test expects a
            // COMException carrying that text.
            COMException pError = Assert.Throws<COMException>(() => g_servidor.AS_GetProviderNames());
            Assert.Contains("no hay login", pError.Message);
        }

        [Fact]
        public void Dispose_CierraElCanal()
        {
            Login();
            g_servidor.Dispose();
            // After Dispose, calls are expected to fail with a COMException rather than reopen the
            // channel.
            Assert.Throws<COMException>(() => g_servidor.BuscarFechaServidor());
        }
    }
}
