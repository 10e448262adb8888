using System;
using System.ServiceModel;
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
        public const string Servidor = "localhost:8734";
        public const string Servicio = "KNmHsupaWCF";
        public ServiceHost Host = ServidorAplicacion.Abrir(Servidor, Servicio);

        public void Dispose()
        {
            Host.Close();
        }
    }

    /// <summary>
    /// One test a job of KNmHsupa, called as the desktop client calls it.
    /// </summary>
    public class KNmHsupaTests : IClassFixture<ServidorFixture>
    {
        private readonly ServidorFixture fixture;

        public KNmHsupaTests(ServidorFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void ProgramLogin_ingresa_y_rechaza_usuario_vacio()
        {
            using (KNmHsupa servidor = new KNmHsupa())
            {
                servidor.Set_Appserver(ServidorFixture.Servidor, ServidorFixture.Servicio);
                object salida;
                string error;
                Assert.Equal(1, servidor.ProgramLogin(new object[] { "", "clave" }, out salida, out error));
                Assert.NotEmpty(error);
                Assert.Equal(0, servidor.ProgramLogin(new object[] { "ana", "clave" }, out salida, out error));
                Assert.Equal(new object[] { "ana" }, salida);
            }
        }
    }
}
