/*
 * Runs xUnit tests that drive KNmHsupa over net.tcp against a ServidorAplicacion hosted in the
 * same process by one fixture shared by the class. Most tests get a logged-in KNmHsupa from
 * Conectar, and their expected replies show user "ana" and a null company unless that test calls
 * AsignaEmpresa. Rows instead sit in one static dictionary on the server, shared by all sessions,
 * so each test uses its own provider name. Because the server runs in this process, swapping
 * Console.Out slows the server itself, which AgotarTiempo uses to make a call time out.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Threading;
using AppServer;
using KNmHsupaBD;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Hosts the stand-in application server in the test process on a loopback port.
    /// </summary>
    public class ServidorFixture : IDisposable
    {
        /// <summary>
        /// Port 8734 differs from the 8733 default of the example and of ServidorAplicacion.Main,
        /// so those can run alongside the tests.
        /// </summary>
        public const string Servidor = "localhost:8734";
        public const string Servicio = "KNmHsupaWCF";
        /// <summary>
        /// Opened when xUnit builds the fixture, once for all tests of KNmHsupaTests; the field is
        /// writable so the restart test can put a new host in place of the closed one.
        /// </summary>
        public ServiceHost Host = ServidorAplicacion.Abrir(Servidor, Servicio);

        public void Dispose()
        {
            Host.Close();
        }
    }

    /// <summary>
    /// Tests of the calls of KNmHsupa, made as the desktop client makes them.
    /// </summary>
    public class KNmHsupaTests : IClassFixture<ServidorFixture>
    {
        private readonly ServidorFixture fixture;

        public KNmHsupaTests(ServidorFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>
        /// The assertion needs a non-empty user and password, the only thing ServidorAplicacion
        /// checks; the caller owns the returned instance and disposes it.
        /// </summary>
        private static KNmHsupa Conectar()
        {
            KNmHsupa servidor = new KNmHsupa();
            servidor.Set_Appserver(ServidorFixture.Servidor, ServidorFixture.Servicio);
            object salida;
            string error;
            Assert.Equal(0, servidor.ProgramLogin(new object[] { "ana", "clave" }, out salida, out error));
            return servidor;
        }

        /// <summary>
        /// Gives the call one second while the stand-in takes two to print what it receives, so that the call times
        /// out after the server has it; the call must then fail and not be sent again.
        /// </summary>
        private static void AgotarTiempo(KNmHsupa servidor, Action llamada)
        {
            // Reads KNmHsupa's private field com by reflection; the cast throws unless that object
            // implements IContextChannel.
            IContextChannel canal = (IContextChannel)typeof(KNmHsupa).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(servidor);
            // One second is shorter than the two seconds SalidaLenta sleeps on the server's first
            // print, so the client gives up while the server still works.
            canal.OperationTimeout = TimeSpan.FromSeconds(1);
            TextWriter consola = Console.Out;
            // Console.Out is process-wide, so the server's Recibir, which prints before doing any
            // work, blocks on this writer; the test's own prints are slowed too until the finally
            // restores the old writer.
            Console.SetOut(new SalidaLenta());
            try
            {
                Assert.Throws<COMException>(llamada);
            }
            finally
            {
                Console.SetOut(consola);
            }
        }

        private class SalidaLenta : StringWriter
        {
            /// <summary>
            /// Discards the text and only sleeps; Console.WriteLine(string) reaches this override
            /// through the synchronized wrapper that Console.SetOut puts around the writer.
            /// </summary>
            public override void WriteLine(string value)
            {
                Thread.Sleep(2000);
            }
        }

        [Fact]
        public void ProgramLogin_ingresa_y_rechaza_usuario_vacio()
        {
            using (KNmHsupa servidor = new KNmHsupa())
            {
                servidor.Set_Appserver(ServidorFixture.Servidor, ServidorFixture.Servicio);
                object salida;
                string error;
                // An empty user makes ServidorAplicacion return 1 with a message; the same
                // KNmHsupa then logs in with a valid pair and gets back just the user name.
                Assert.Equal(1, servidor.ProgramLogin(new object[] { "", "clave" }, out salida, out error));
                Assert.NotEmpty(error);
                Assert.Equal(0, servidor.ProgramLogin(new object[] { "ana", "clave" }, out salida, out error));
                Assert.Equal(new object[] { "ana" }, salida);
            }
        }

        [Fact]
        public void BuscarFechaServidor_da_la_fecha_del_servidor()
        {
            using (KNmHsupa servidor = Conectar())
            {
                // Client and server share this machine's clock, so the five-minute window only
                // allows for the time the call takes.
                Assert.InRange(servidor.BuscarFechaServidor(), DateTime.Now.AddMinutes(-5), DateTime.Now.AddMinutes(5));
            }
        }

        [Fact]
        public void AS_ApplyUpdates_guarda_las_filas_que_AS_GetRecords_trae()
        {
            using (KNmHsupa servidor = Conectar())
            {
                int errores, registros;
                object owner = null;
                object delta = new object[] { new object[] { 1, "Ana" }, new object[] { 2, "Luis" } };
                // ServidorAplicacion returns null here; the assertion expects it to reach the
                // caller as DBNull.Value, with no errors counted.
                Assert.Equal(DBNull.Value, servidor.AS_ApplyUpdates("Registros", delta, 0, out errores, ref owner));
                Assert.Equal(0, errores);

                object parametros = DBNull.Value;
                // Count -1 makes the server return every stored row; Params went out as
                // DBNull.Value and is expected back as an empty string.
                Assert.Equal(delta, servidor.AS_GetRecords("Registros", -1, out registros, 0, null, ref parametros, ref owner));
                Assert.Equal(2, registros);
                Assert.Equal("", parametros);

                parametros = 5;
                // Count 1 takes only the first stored row; Params sent as 5 is again expected back
                // as an empty string.
                Assert.Equal(new object[] { new object[] { 1, "Ana" } }, servidor.AS_GetRecords("Registros", 1, out registros, 0, "", ref parametros, ref owner));
                Assert.Equal(1, registros);
                Assert.Equal("", parametros);

                // The server still appends the rows once its slow print ends; nothing after this
                // reads Registros.
                AgotarTiempo(servidor, () => servidor.AS_ApplyUpdates("Registros", delta, 0, out errores, ref owner));
            }
        }

        [Fact]
        public void AS_GetProviderNames_y_AS_RowRequest_hallan_lo_aplicado()
        {
            using (KNmHsupa servidor = Conectar())
            {
                int errores;
                object owner = null;
                servidor.AS_ApplyUpdates("Filas", new object[] { new object[] { 7, "Eva" } }, 0, out errores, ref owner);
                // Other tests' providers may also be listed, since the row store is shared, so
                // only membership is checked.
                Assert.Contains("Filas", ((string)servidor.AS_GetProviderNames()).Split(','));
                // Rows match on their first element: 7 finds the row just applied, 8 finds none
                // and gives null.
                Assert.Equal(new object[] { 7, "Eva" }, servidor.AS_RowRequest("Filas", new object[] { 7 }, 0, ref owner));
                Assert.Null(servidor.AS_RowRequest("Filas", new object[] { 8 }, 0, ref owner));
            }
        }

        [Fact]
        public void AsignaEmpresa_llega_a_Generic_AS_GetParams_y_AS_DataRequest()
        {
            using (KNmHsupa servidor = Conectar())
            {
                servidor.AsignaEmpresa(new object[] { "01" });
                object salida, owner = null;
                // Generic returns the input's length, 2, and echoes the input after the session's
                // user and company.
                Assert.Equal(2, servidor.Generic(new object[] { "a", 1 }, out salida));
                Assert.Equal(new object[] { "ana", "01", "a", 1 }, salida);
                Assert.Equal(new object[] { "ana", "01", "Parametros", null }, servidor.AS_GetParams("Parametros", ref owner));
                // The server echoes what it received, so this expects DBNull.Value to arrive as a
                // one-element array holding an empty string.
                Assert.Equal(new object[] { "ana", "01", "Datos", new object[] { "" } }, servidor.AS_DataRequest("Datos", DBNull.Value));
            }
        }

        [Fact]
        public void BuscarPathProgramaArreglo_GenerarRMT_y_EjecutarSQL_responden()
        {
            using (KNmHsupa servidor = Conectar())
            {
                object salida;
                string error;
                servidor.BuscarPathProgramaArreglo(new object[] { "PRG" }, "p", "T", "ana", out salida);
                // No AsignaEmpresa in this session, so the company slot is null.
                Assert.Equal(new object[] { "ana", null, new object[] { "PRG" }, "p", "T", "ana" }, salida);
                Assert.Equal(3, servidor.GenerarRMT(new object[] { 1, 2, 3 }));
                // EjecutarSQL returns the input's length, here one statement, and an empty error.
                Assert.Equal(1, servidor.EjecutarSQL(new object[] { "SELECT 1" }, out salida, out error));
                Assert.Equal(new object[] { "ana", null, "SELECT 1" }, salida);
                Assert.Equal("", error);

                // A write that times out must also fail with a COMException.
                AgotarTiempo(servidor, () => servidor.EjecutarSQL(new object[] { "INSERT INTO T VALUES (1)" }, out salida, out error));
            }
        }

        [Fact]
        public void AS_Execute_y_ActualizarSalidas_se_ejecutan_y_una_falla_del_servidor_es_COMException()
        {
            using (KNmHsupa servidor = Conectar())
            {
                object parametros = null, owner = null;
                servidor.ActualizarSalidas("PRG01");
                servidor.AS_Execute("Comandos", "UPDATE T SET A = 1", ref parametros, ref owner);
                // ServidorAplicacion throws a FaultException for an empty command; the assertion
                // expects a COMException whose message keeps the fault text.
                COMException ex = Assert.Throws<COMException>(() => servidor.AS_Execute("Comandos", "", ref parametros, ref owner));
                Assert.Contains("El comando esta vacio", ex.Message);
            }
        }

        [Fact]
        public void Tras_reiniciar_el_servidor_reconecta_y_sin_servidor_da_el_mensaje_de_inactividad()
        {
            using (KNmHsupa servidor = Conectar())
            {
                object salida, owner = null;
                string error;
                // Closing the shared host drops this connection; the finally must reopen it or the
                // tests that follow find no server.
                fixture.Host.Close();
                try
                {
                    COMException ex = Assert.Throws<COMException>(() => servidor.BuscarFechaServidor());
                    Assert.Contains("El tiempo de inactividad ha sido superado", ex.Message);
                    // With no server, login is expected to fail by returning 1 with a message, not
                    // by throwing.
                    Assert.Equal(1, servidor.ProgramLogin(new object[] { "ana", "clave" }, out salida, out error));
                    Assert.NotEmpty(error);
                }
                finally
                {
                    // A closed ServiceHost cannot be opened again, so a new host takes its place
                    // on the fixture.
                    fixture.Host = ServidorAplicacion.Abrir(ServidorFixture.Servidor, ServidorFixture.Servicio);
                }
                // ServidorAplicacion refuses calls before login, so "ana" in the reply shows the
                // call reached a new session that had logged in again; the company is null since
                // this test never set one.
                Assert.Equal(new object[] { "ana", null, "Parametros", null }, servidor.AS_GetParams("Parametros", ref owner));
            }
        }

        [Fact]
        public void Dispose_cierra_el_canal()
        {
            KNmHsupa servidor = Conectar();
            servidor.Dispose();
            // After Dispose, any call is expected to throw a COMException.
            Assert.Throws<COMException>(() => servidor.BuscarFechaServidor());
        }
    }
}
