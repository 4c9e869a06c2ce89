using System;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Text;
using System.Threading;
using KSoGalritiaBD.ServiceReference;
using Xunit;

namespace KSoGalritiaBD.Tests
{
    /// <summary>
    /// Hosts the stand-in server on a free loopback port for the whole class.
    /// </summary>
    public class Servidor : IDisposable
    {
        public readonly string Direccion;
        private readonly ServiceHost host;

        public Servidor()
        {
            int puerto = PuertoLibre();
            host = KSoGalritiaWCF.Program.Abrir(puerto, typeof(KSoGalritiaWCF.KSoGalritiaWCF));
            Direccion = "localhost:" + puerto;
        }

        /// <summary>
        /// Binding port 0 makes the system pick an unused port, and stopping the listener frees
        /// that port so Abrir can bind to it.
        /// </summary>
        public static int PuertoLibre()
        {
            TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            int puerto = ((IPEndPoint)libre.LocalEndpoint).Port;
            libre.Stop();
            return puerto;
        }

        public void Dispose()
        {
            host.Abort();
        }
    }

    /// <summary>
    /// The stand-in service with a login that answers after two seconds.
    /// </summary>
    public class ServicioLento : KSoGalritiaWCF.KSoGalritiaWCF, IKSoGalritiaWCF
    {
        /// <summary>
        /// Because the class lists IKSoGalritiaWCF again, that interface maps to this hiding
        /// method, so the host runs the delay rather than the base login.
        /// </summary>
        public new int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            // This sleep is longer than the 500 ms operation timeout that the login test sets, so
            // the client gives up first.
            Thread.Sleep(2000);
            return base.ProgramLogin(pDataIN, out pDataOUT, out pStError);
        }
    }

    /// <summary>
    /// Each test's connection is closed after it, since the server takes only a few sessions at once.
    /// </summary>
    public class KSoGalritiaTests : IClassFixture<Servidor>, IDisposable
    {
        private readonly Servidor servidor;
        /// <summary>
        /// Kept in a field so Dispose closes the session even when an assertion fails partway
        /// through a test.
        /// </summary>
        private KSoGalritia ks;

        /// <summary>
        /// xUnit builds a new instance for each test but passes the same Servidor to all of them.
        /// </summary>
        public KSoGalritiaTests(Servidor servidor)
        {
            this.servidor = servidor;
        }

        public void Dispose()
        {
            if (ks != null)
                ks.Dispose();
        }

        private KSoGalritia Conectar()
        {
            // Mono's listener can miss a connection that comes just as it starts waiting for one,
            // about 100 ms after the last; it is already waiting after this pause.
            Thread.Sleep(300);
            ks = new KSoGalritia();
            ks.Set_Appserver(servidor.Direccion, "KSoGalritiaWCF");
            object datos;
            string error;
            Assert.Equal(0, ks.ProgramLogin(new object[] { "ana", "clave" }, out datos, out error));
            return ks;
        }

        [Fact]
        public void Set_Appserver_ConectaAlServidorIndicado()
        {
            // Nothing listens on port 1, and Set_Appserver already throws there, before any
            // operation is called.
            Assert.ThrowsAny<Exception>(() => new KSoGalritia().Set_Appserver("localhost:1", "KSoGalritiaWCF"));
            Assert.Equal("Clientes,Productos", Conectar().AS_GetProviderNames());
        }

        [Fact]
        public void ProgramLogin_DevuelveElUsuarioOElError()
        {
            Conectar();
            object datos;
            string error;
            // A second login on the same session replaces the user and returns it as the only item
            // of datos.
            Assert.Equal(0, ks.ProgramLogin(new object[] { "luis", "clave" }, out datos, out error));
            Assert.Equal(new object[] { "luis" }, datos);
            // An empty user gives a nonzero result with the server's message in error, rather than
            // an exception.
            Assert.NotEqual(0, ks.ProgramLogin(new object[] { "", "clave" }, out datos, out error));
            Assert.Equal("Debe indicar el usuario", error);

            // A login that runs out of time is a failure, not a 0.
            int puerto = Servidor.PuertoLibre();
            ServiceHost lento = KSoGalritiaWCF.Program.Abrir(puerto, typeof(ServicioLento));
            // The private field com is read after this call, so the 500 ms timeout lands on the
            // channel to the slow host.
            ks.Set_Appserver("localhost:" + puerto, "KSoGalritiaWCF");
            ((IContextChannel)typeof(KSoGalritia).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ks)).OperationTimeout = TimeSpan.FromMilliseconds(500);
            Assert.Throws<COMException>(() => ks.ProgramLogin(new object[] { "luis", "clave" }, out datos, out error));
            lento.Abort();
        }

        [Fact]
        public void AS_GetRecords_DevuelveHastaCountRegistros()
        {
            int recs;
            object parametros = "", owner = null;
            object paquete = Conectar().AS_GetRecords("Clientes", 2, out recs, 0, null, ref parametros, ref owner);
            Assert.Equal(2, recs);
            // Rows are joined by newlines, with none after the last.
            Assert.Equal("1;Ana\n2;Luis", Encoding.UTF8.GetString((byte[])paquete));
        }

        [Fact]
        public void AS_GetRecords_EnvuelveParamsYLoDejaVacio()
        {
            Conectar();
            int recs;
            object owner = null;
            // Each case pairs the Params sent with the text the server echoes into owner. The
            // value 5 is wrapped as a one-item array, giving 1:5. DBNull becomes one empty item,
            // giving 1:. An array goes as it is, giving 2:1|b.
            foreach (Tuple<object, string> caso in new[] {
                Tuple.Create((object)5, "1:5"),
                Tuple.Create((object)DBNull.Value, "1:"),
                Tuple.Create((object)new object[] { 1, "b" }, "2:1|b") })
            {
                object parametros = caso.Item1;
                ks.AS_GetRecords("Clientes", 1, out recs, 0, "", ref parametros, ref owner);
                Assert.Equal(caso.Item2, owner);
                // Whatever was passed, Params comes back as an empty string.
                Assert.Equal("", parametros);
            }
        }

        [Fact]
        public void AS_ApplyUpdates_AgregaLasFilasYDevuelveDBNull()
        {
            Conectar();
            int errores, recs;
            object owner = null, parametros = "";
            object resultado = ks.AS_ApplyUpdates("Productos", Encoding.UTF8.GetBytes("B;Goma"), 0, out errores, ref owner);
            Assert.Same(DBNull.Value, resultado);
            Assert.Equal(0, errores);
            object paquete = ks.AS_GetRecords("Productos", -1, out recs, 0, "", ref parametros, ref owner);
            // EndsWith checks only the appended row, not the rows the list already held.
            Assert.EndsWith("\nB;Goma", Encoding.UTF8.GetString((byte[])paquete));
        }

        [Fact]
        public void AS_DataRequest_EnviaLosDatos()
        {
            Assert.Equal("2:a|1", Conectar().AS_DataRequest("Clientes", new object[] { "a", 1 }));
        }

        [Fact]
        public void AS_DataRequest_Y_Generic_EnvianDBNullComoVacioYNoConviertenOtroTipo()
        {
            Conectar();
            object salida;
            Assert.Equal("1:", ks.AS_DataRequest("Clientes", DBNull.Value));
            Assert.Equal(1, ks.Generic(DBNull.Value, out salida));
            Assert.Equal(new object[] { "" }, salida);
            // A value that is neither DBNull nor an array throws InvalidCastException directly
            // here. ProgramLogin and GenerarRMT instead report such a value as COMException.
            Assert.Throws<InvalidCastException>(() => ks.AS_DataRequest("Clientes", "x"));
            Assert.Throws<InvalidCastException>(() => ks.Generic("x", out salida));
        }

        [Fact]
        public void AS_GetProviderNames_NombraLosProveedores()
        {
            Assert.Equal("Clientes,Productos", Conectar().AS_GetProviderNames());
        }

        [Fact]
        public void AS_GetParams_RespondeDelProveedor()
        {
            object owner = "x";
            // The owner value x goes to the server and comes back after the provider name.
            Assert.Equal("Clientes:x", Conectar().AS_GetParams("Clientes", ref owner));
        }

        [Fact]
        public void AS_RowRequest_DevuelveLaFila()
        {
            object owner = null;
            Assert.Equal(new byte[] { 1, 2 }, Conectar().AS_RowRequest("Clientes", new byte[] { 1, 2 }, 3, ref owner));
            Assert.Equal(3, owner);
        }

        [Fact]
        public void AS_Execute_EjecutaElComando()
        {
            object parametros = "p", owner = null;
            Conectar().AS_Execute("Clientes", "borrar", ref parametros, ref owner);
            Assert.Equal("borrar p", owner);
        }

        [Fact]
        public void Generic_DevuelveLaRespuesta()
        {
            object salida;
            Assert.Equal(2, Conectar().Generic(new object[] { "a", "b" }, out salida));
            Assert.Equal(new object[] { "a", "b" }, salida);
        }

        [Fact]
        public void BuscarFechaServidor_DevuelveLaFecha()
        {
            Assert.InRange(Conectar().BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidas_EnviaElPrograma()
        {
            Conectar();
            ks.ActualizarSalidas("P01");
            // P01 passes, but an empty program code faults, and the fault's text becomes the
            // COMException message.
            Assert.Equal("Debe indicar el programa", Assert.Throws<COMException>(() => ks.ActualizarSalidas("")).Message);
        }

        [Fact]
        public void BuscarPathProgramaArreglo_DevuelveLasRutas()
        {
            object salida;
            // Each path is user type, user code and program joined by slashes, then a space and
            // the params: A/ana/P01 x.
            Conectar().BuscarPathProgramaArreglo(new object[] { "P01" }, "x", "A", "ana", out salida);
            Assert.Equal(new object[] { "A/ana/P01 x" }, salida);
        }

        [Fact]
        public void GenerarRMT_DevuelveElResultado()
        {
            Assert.Equal(3, Conectar().GenerarRMT(new object[] { 1, 2, 3 }));
        }

        [Fact]
        public void AsignaEmpresa_QuedaEnLaSesion()
        {
            Conectar();
            object salida;
            string error;
            ks.AsignaEmpresa(new object[] { "E01" });
            Assert.Equal(0, ks.EjecutarSQL(new object[] { "select 1" }, out salida, out error));
            // The company kept by this session is put ahead of the statement.
            Assert.Equal(new object[] { "E01", "select 1" }, salida);
        }

        [Fact]
        public void EjecutarSQL_DevuelveElError()
        {
            object salida;
            string error;
            // This test's session never had AsignaEmpresa, and a company set in another test does
            // not carry over, so the result is 1.
            Assert.Equal(1, Conectar().EjecutarSQL(new object[] { "select 1" }, out salida, out error));
            Assert.Equal("No hay empresa asignada", error);
        }

        [Fact]
        public void Dispose_CierraLaConexion()
        {
            Conectar();
            ks.Dispose();
            // The class's Dispose then disposes ks a second time, so that second call must not
            // throw for this test to pass.
            Assert.Throws<COMException>(() => ks.BuscarFechaServidor());
        }

        [Fact]
        public void ProgramLogin_Y_GenerarRMT_InformanUnTipoErradoComoCOMException()
        {
            Conectar();
            object datos;
            string error;
            Assert.Throws<COMException>(() => ks.ProgramLogin("ana", out datos, out error));
            Assert.Throws<COMException>(() => ks.GenerarRMT("x"));
        }

        [Fact]
        public void UnFalloDelServicioLlegaComoCOMExceptionConSuTexto()
        {
            Conectar();
            object owner = null;
            // An unknown provider faults on the server, and the fault text becomes the message.
            Assert.Equal("No existe el proveedor Nada", Assert.Throws<COMException>(() => ks.AS_GetParams("Nada", ref owner)).Message);
        }

        [Fact]
        public void UnaLlamadaAntesDeSet_AppserverFalla()
        {
            Assert.Throws<COMException>(() => new KSoGalritia().AS_GetProviderNames());
        }
    }
}
