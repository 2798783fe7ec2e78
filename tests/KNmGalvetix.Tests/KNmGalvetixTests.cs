/*
 * Drives KNmGalvetix end to end against a ServidorKactus hosted in the same process, with one
 * server and one admin login per test. xUnit builds a new class instance for each test and calls
 * Dispose after it. Data packets come back as strings of DataTable XML with schema, which Leer
 * turns back into tables. Consultar checks that EjecutarSQL succeeded before reading its first
 * output. Server faults reach the client as COMException carrying the server's message. The
 * server's database is static and in memory, so rows written by one test stay visible to later
 * tests in the same run.
 */
using System;

using System.Data;
using System.IO;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KactusServer;
using Xunit;

namespace KNmGalvetixBD.Tests
{
    public class KNmGalvetixTests : IDisposable
    {
        // Un servidor por prueba: el net.tcp de Mono pierde a veces la conexión que llega
        // mientras retira una sesión cerrada, y ese cliente espera sin fin.
        readonly ServiceHost host = ServidorKactus.Abrir(18523);
        /// <summary>
        /// Field initializers run in textual order, so the host is already listening on 18523 when
        /// Conectar logs in.
        /// </summary>
        readonly KNmGalvetix galvetix = Conectar();

        /// <summary>
        /// The client goes first, then the host is aborted, which drops open sessions at once
        /// instead of waiting for them to close.
        /// </summary>
        public void Dispose()
        {
            galvetix.Dispose();
            host.Abort();
        }

        /// <summary>
        /// The ProgramLogin result is ignored, so a wrong clave still returns a usable client.
        /// SesionCaida_SeConectaEIniciaSesionOtraVez relies on that with "mala".
        /// </summary>
        static KNmGalvetix Conectar(int puerto = 18523, string clave = "admin123")
        {
            KNmGalvetix galvetix = new KNmGalvetix();
            galvetix.Set_Appserver("localhost:" + puerto, "KNmGalvetix");
            object datosSalida;
            string error;
            galvetix.ProgramLogin(new object[] { "admin", clave }, out datosSalida, out error);
            return galvetix;
        }

        /// <summary>
        /// The packet must be a string of XML written with its schema; any other type fails the
        /// cast.
        /// </summary>
        static DataTable Leer(object paquete)
        {
            DataTable tabla = new DataTable();
            tabla.ReadXml(new StringReader((string)paquete));
            return tabla;
        }

        static DataTable Consultar(KNmGalvetix galvetix, string sql)
        {
            object datosSalida;
            string error;
            Assert.Equal(0, galvetix.EjecutarSQL(new object[] { sql }, out datosSalida, out error));
            return Leer(((object[])datosSalida)[0]);
        }

        [Fact]
        public void ProgramLogin_DevuelveElUsuarioOElRechazoDelServidor()
        {
            object datosSalida;
            string error;
            Assert.Equal(1, galvetix.ProgramLogin(new object[] { "admin", "mala" }, out datosSalida, out error));
            Assert.Equal("Usuario o clave no válidos", error);

            Assert.Equal(0, galvetix.ProgramLogin(new object[] { "admin", "admin123" }, out datosSalida, out error));
            Assert.Equal(new object[] { "admin" }, (object[])datosSalida);
        }

        [Fact]
        public void EjecutarSQL_DevuelveLasFilasOElErrorDeLaBase()
        {
            Assert.Equal("Luis Pérez", Consultar(galvetix, "select nombre from empleados where cod_empl = 2").Rows[0][0]);

            object datosSalida;
            string error;
            Assert.Equal(1, galvetix.EjecutarSQL(new object[] { "select * from nada" }, out datosSalida, out error));
            Assert.Contains("no such table: nada", error);
        }

        [Fact]
        public void AS_GetRecords_LeeConCommandTextOConElProveedor()
        {
            int registros;
            object parametros = DBNull.Value;
            object datosPropios = null;

            // CommandText replaces the provider's own table, and Count 2 keeps two rows, so
            // Rows[1] is the second name by cod_empl. The test expects Params to come back as ""
            // after starting as DBNull.Value.
            object paquete = galvetix.AS_GetRecords("empleados", 2, out registros, 0, "select nombre from empleados order by cod_empl", ref parametros, ref datosPropios);
            Assert.Equal(2, registros);
            Assert.Equal("Luis Pérez", Leer(paquete).Rows[1]["nombre"]);
            Assert.Equal("", parametros);

            parametros = DBNull.Value;
            // With Count -1 and a null CommandText, the whole programas table is read: two rows,
            // the same count checked at 521.
            paquete = galvetix.AS_GetRecords("programas", -1, out registros, 0, null, ref parametros, ref datosPropios);
            Assert.Equal(2, registros);
            Assert.Equal("NMNOMINA", Leer(paquete).Rows[0]["cod_prog"]);
            Assert.Equal("", parametros);
        }

        [Fact]
        public void AS_ApplyUpdates_EscribeLaFilaCambiada()
        {
            object datosPropios = null;
            // Reads rowid 1 as a one-row packet, edits cargo and writes it back with its schema as
            // the delta. With no errors, ApplyUpdates comes back as DBNull.Value, not null.
            DataTable delta = Leer(galvetix.AS_RowRequest("empleados", 1, 0, ref datosPropios));
            delta.Rows[0]["cargo"] = "Directora";
            StringWriter escritor = new StringWriter();
            delta.WriteXml(escritor, XmlWriteMode.WriteSchema);

            int errores;
            Assert.Equal(DBNull.Value, galvetix.AS_ApplyUpdates("empleados", escritor.ToString(), -1, out errores, ref datosPropios));
            Assert.Equal(0, errores);
            Assert.Equal("Directora", Consultar(galvetix, "select cargo from empleados where cod_empl = 1").Rows[0][0]);
        }

        [Fact]
        public void AS_GetProviderNames_AS_GetParams_AS_RowRequest()
        {
            object datosPropios = null;

            Assert.Contains(Leer(galvetix.AS_GetProviderNames()).Select(), fila => (string)fila["name"] == "empleados");
            Assert.Equal("salario", Leer(galvetix.AS_GetParams("empleados", ref datosPropios)).Rows[3]["name"]);
            Assert.Equal("Marta Ruiz", Leer(galvetix.AS_RowRequest("empleados", 3, 0, ref datosPropios)).Rows[0]["nombre"]);
        }

        [Fact]
        public void AS_DataRequest_Y_AS_Execute()
        {
            Assert.Equal("a,b", galvetix.AS_DataRequest("empleados", new object[] { "a", "b" }));

            object parametros = null;
            object datosPropios = null;
            // nombre = nombre alters nothing, but both rows with cod_empl 1 and 2 count as
            // affected. That affected count comes back in Params, here 2.
            galvetix.AS_Execute("empleados", "update empleados set nombre = nombre where cod_empl < 3", ref parametros, ref datosPropios);
            Assert.Equal(2, parametros);
        }

        [Fact]
        public void Generic_Y_BuscarFechaServidor()
        {
            object datosSalida;
            // Generic echoes the input array and returns its length: two elements give 2.
            Assert.Equal(2, galvetix.Generic(new object[] { "NMNOMINA", 7 }, out datosSalida));
            Assert.Equal(new object[] { "NMNOMINA", 7 }, (object[])datosSalida);

            // Client and server run on the same machine, so a one-minute window either side
            // absorbs call latency.
            Assert.InRange(galvetix.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void AsignaEmpresa_ActualizarSalidas_GenerarRMT_QuedanEnLaBase()
        {
            // The order matters: AsignaEmpresa sets the session's company first, so both the
            // salidas row and the rmt row carry EMP07. The id returned by GenerarRMT is the rowid
            // used to read the row back. Its datos joins the inputs with "|", giving
            // "NMEMPLEA|42".
            galvetix.AsignaEmpresa(new object[] { "EMP07" });
            galvetix.ActualizarSalidas("NMEMPLEA");
            int id = galvetix.GenerarRMT(new object[] { "NMEMPLEA", 42 });

            DataRow salida = Consultar(galvetix, "select * from salidas where empresa = 'EMP07'").Rows[0];
            Assert.Equal("NMEMPLEA", salida["cod_prog"]);
            Assert.Equal("admin", salida["usuario"]);
            DataRow rmt = Consultar(galvetix, "select * from rmt where rowid = " + id).Rows[0];
            Assert.Equal("NMEMPLEA|42", rmt["datos"]);
            Assert.Equal("EMP07", rmt["empresa"]);
        }

        [Fact]
        public void BuscarPathProgramaArreglo_DevuelveElPathDeCadaPrograma()
        {
            object datosSalida;
            // The output has one slot per input code, and a code with no program gets "" in its
            // slot.
            galvetix.BuscarPathProgramaArreglo(new object[] { "NMNOMINA", "NOEXISTE" }, "", "", "admin", out datosSalida);
            Assert.Equal(new object[] { @"C:\Kactus\Nomina\NmNomina.exe", "" }, (object[])datosSalida);
        }

        [Fact]
        public void Dispose_CierraElCanal()
        {
            // The class's Dispose disposes this client a second time after the test, so a repeated
            // Dispose must not throw.
            galvetix.Dispose();
            COMException ex = Assert.Throws<COMException>(() => galvetix.BuscarFechaServidor());
            Assert.Contains("ObjectDisposedException", ex.Message);
        }

        [Fact]
        public void DBNull_SeConvierteEnUnArregloConTextoVacio()
        {
            object datosSalida;
            // A DBNull.Value input becomes a one-element array holding "", so Generic returns
            // length 1, and AS_DataRequest joins it to "".
            Assert.Equal(1, galvetix.Generic(DBNull.Value, out datosSalida));
            Assert.Equal(new object[] { "" }, (object[])datosSalida);
            Assert.Equal("", galvetix.AS_DataRequest("empleados", DBNull.Value));
        }

        [Fact]
        public void FallaDelServidor_LlegaComoCOMExceptionConSuMensaje()
        {
            // Pointing the client at the server again opens a new session that has not logged in.
            // The server's "Sesión no iniciada" fault arrives as a COMException with that exact
            // message.
            galvetix.Set_Appserver("localhost:18523", "KNmGalvetix");
            COMException ex = Assert.Throws<COMException>(() => galvetix.BuscarFechaServidor());
            Assert.Equal("Sesión no iniciada", ex.Message);
        }

        [Fact]
        public void SesionCaida_SeConectaEIniciaSesionOtraVez()
        {
            // Port 18524 keeps this server apart from the per-test host on 18523. Aborting and
            // reopening it loses every per-session login but not the static database, so programas
            // still holds two rows afterwards.
            ServiceHost servidor = ServidorKactus.Abrir(18524);
            KNmGalvetix conectado = Conectar(18524);
            KNmGalvetix rechazado = Conectar(18524, "mala");
            KNmGalvetix caido = Conectar(18524);
            servidor.Abort();
            servidor = ServidorKactus.Abrir(18524);
            try
            {
                Assert.Equal(2L, Consultar(conectado, "select count(*) from programas").Rows[0][0]);
                object datosSalida;
                string error;
                // The client whose login was refused gets the login error thrown as a COMException
                // when it next runs SQL, not the SQL result.
                COMException ex = Assert.Throws<COMException>(() => rechazado.EjecutarSQL(new object[] { "select 1" }, out datosSalida, out error));
                Assert.Equal("Usuario o clave no válidos", ex.Message);
                Assert.Equal(1, caido.ProgramLogin(new object[] { "admin", "admin123" }, out datosSalida, out error));
            }
            finally
            {
                // Aborting in finally frees port 18524 even when an assertion fails.
                servidor.Abort();
            }
        }
    }
}
