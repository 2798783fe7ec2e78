// Stand-in for the Kactus application server: implements the contract IGalvetixService
// over an SQLite database in memory. A data packet is a DataTable written as XML with its schema.
using System;

using System.Collections.Generic;
using System.Data;
using System.IO;
using System.ServiceModel;
using KNmGalvetixBD.ServiceReference;
using Mono.Data.Sqlite;

namespace KactusServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class ServidorKactus : IGalvetixService
    {
        static readonly SqliteConnection Base = CrearBase();

        private string usuario;
        private string empresa;

        public static ServiceHost Abrir(int puerto)
        {
            ServiceHost host = new ServiceHost(typeof(ServidorKactus));
            host.AddServiceEndpoint(typeof(IGalvetixService), new NetTcpBinding(SecurityMode.Transport), "net.tcp://localhost:" + puerto + "/KNmGalvetix");
            host.Open();
            return host;
        }

        static SqliteConnection CrearBase()
        {
            SqliteConnection conexion = new SqliteConnection("Data Source=:memory:");
            conexion.Open();
            using (StreamReader lector = new StreamReader(typeof(ServidorKactus).Assembly.GetManifestResourceStream("esquema.sql")))
            using (SqliteCommand comando = new SqliteCommand(lector.ReadToEnd(), conexion))
                comando.ExecuteNonQuery();
            return conexion;
        }

        // Corre una sentencia: la tabla de filas cuando devuelve filas, si no las filas afectadas.
        static object Correr(string sql, params object[] valores)
        {
            lock (Base)
                using (SqliteCommand comando = new SqliteCommand(sql, Base))
                {
                    for (int i = 0; i < valores.Length; i++)
                        comando.Parameters.AddWithValue("@p" + i, valores[i]);
                    using (SqliteDataReader lector = comando.ExecuteReader())
                    {
                        if (lector.FieldCount == 0)
                            return lector.RecordsAffected;
                        DataTable tabla = new DataTable("datos");
                        tabla.Load(lector);
                        return tabla;
                    }
                }
        }

        static string Paquete(DataTable tabla)
        {
            StringWriter escritor = new StringWriter();
            tabla.WriteXml(escritor, XmlWriteMode.WriteSchema);
            return escritor.ToString();
        }

        static string Paquete(string sql, params object[] valores)
        {
            return Paquete((DataTable)Correr(sql, valores));
        }

        private void ValidaSesion()
        {
            if (usuario == null)
                throw new FaultException("Sesión no iniciada");
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            DataTable tabla = (DataTable)Correr("select usuario from usuarios where usuario = @p0 and clave = @p1", pDataIN[0], pDataIN[1]);
            if (tabla.Rows.Count == 0)
            {
                pDataOUT = new object[0];
                pStError = "Usuario o clave no válidos";
                return 1;
            }
            usuario = (string)tabla.Rows[0][0];
            pDataOUT = new object[] { usuario };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            ValidaSesion();
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            ValidaSesion();
            return DateTime.Now;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            ValidaSesion();
            empresa = Convert.ToString(pDataIN[0]);
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            ValidaSesion();
            Correr("insert into salidas values(@p0, @p1, @p2, @p3)", pStCodProg, usuario, empresa, DateTime.Now);
        }

        public int GenerarRMT(object[] pDataIN)
        {
            ValidaSesion();
            lock (Base)
            {
                Correr("insert into rmt values(@p0, @p1, @p2)", string.Join("|", pDataIN), usuario, empresa);
                return Convert.ToInt32(((DataTable)Correr("select last_insert_rowid()")).Rows[0][0]);
            }
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            ValidaSesion();
            pDataOUT = new object[pArrPrograma.Length];
            for (int i = 0; i < pArrPrograma.Length; i++)
            {
                DataTable tabla = (DataTable)Correr("select path from programas where cod_prog = @p0", pArrPrograma[i]);
                pDataOUT[i] = tabla.Rows.Count > 0 ? tabla.Rows[0][0] : "";
            }
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            ValidaSesion();
            try
            {
                object resultado = Correr((string)pDataIN[0]);
                pDataOUT = new object[] { resultado is DataTable ? Paquete((DataTable)resultado) : resultado };
                pStError = "";
                return 0;
            }
            catch (SqliteException ex)
            {
                pDataOUT = new object[0];
                pStError = ex.Message;
                return 1;
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            ValidaSesion();
            DataTable tabla = (DataTable)Correr(CommandText == "" ? "select * from " + ProviderName : CommandText);
            while (Count >= 0 && tabla.Rows.Count > Count)
                tabla.Rows.RemoveAt(Count);
            RecsOut = tabla.Rows.Count;
            return Paquete(tabla);
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            ValidaSesion();
            DataTable delta = new DataTable();
            delta.ReadXml(new StringReader((string)Delta));
            List<string> columnas = new List<string>();
            List<string> marcas = new List<string>();
            foreach (DataColumn columna in delta.Columns)
            {
                columnas.Add(columna.ColumnName);
                marcas.Add("@p" + marcas.Count);
            }
            string sql = "insert or replace into " + ProviderName + "(" + string.Join(", ", columnas) + ") values(" + string.Join(", ", marcas) + ")";
            List<string> errores = new List<string>();
            foreach (DataRow fila in delta.Rows)
            {
                try
                {
                    Correr(sql, fila.ItemArray);
                }
                catch (SqliteException ex)
                {
                    errores.Add(ex.Message);
                }
            }
            ErrorCount = errores.Count;
            return errores.Count == 0 ? null : string.Join(Environment.NewLine, errores);
        }

        public object AS_GetProviderNames()
        {
            ValidaSesion();
            return Paquete("select name from sqlite_master where type = 'table'");
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            ValidaSesion();
            return Paquete("pragma table_info(" + ProviderName + ")");
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            ValidaSesion();
            return Paquete("select * from " + ProviderName + " where rowid = @p0", Row);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            ValidaSesion();
            return string.Join(",", Data);
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            ValidaSesion();
            Params = Correr(CommandText);
        }
    }
}
