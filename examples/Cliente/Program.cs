// Hace la parte del cliente Delphi: se conecta, inicia sesión, consulta y cierra.
// Uso: Cliente <servidor:puerto> <servicio> <usuario> <clave> "<sql>"
using System;

using KNmGalvetixBD;

namespace Cliente
{
    /// <summary>
    /// Runs one fixed sequence against a single KNmGalvetix: login, server date, one SQL statement,
    /// then a read of the empleados provider.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            KNmGalvetix galvetix = new KNmGalvetix();
            galvetix.Set_Appserver(args[0], args[1]);

            object datosSalida;
            string error;
            // User and key go in as a two-element array. A nonzero result means rejection, with
            // the reason in error. The client is disposed and the program stops before any other
            // call goes out.
            int resultado = galvetix.ProgramLogin(new object[] { args[2], args[3] }, out datosSalida, out error);
            if (resultado != 0)
            {
                Console.WriteLine("ProgramLogin: " + resultado + " " + error);
                galvetix.Dispose();
                return;
            }
            Console.WriteLine("ProgramLogin: " + resultado + " " + string.Join(", ", (object[])datosSalida));
            Console.WriteLine("BuscarFechaServidor: " + galvetix.BuscarFechaServidor());

            // The SQL text is the only element of the input array. On 0, the first element of the
            // output is printed as it comes.
            resultado = galvetix.EjecutarSQL(new object[] { args[4] }, out datosSalida, out error);
            if (resultado == 0)
                Console.WriteLine("EjecutarSQL: " + resultado + Environment.NewLine + ((object[])datosSalida)[0]);
            else
                Console.WriteLine("EjecutarSQL: " + resultado + " " + error);

            int registros;
            object parametros = DBNull.Value;
            object datosPropios = null;
            // Reads the empleados provider with no command text. registros receives how many rows
            // came back. Params starts as DBNull.Value and OwnerData as null, and both go by
            // reference.
            object paquete = galvetix.AS_GetRecords("empleados", -1, out registros, 0, null, ref parametros, ref datosPropios);
            Console.WriteLine("AS_GetRecords: " + registros + Environment.NewLine + paquete);
            galvetix.Dispose();
        }
    }
}
