/*
 * Runs the caller's side once against a running server: points one KSoGalritia object at host:port
 * and a service name, logs in, and only on a zero result lists providers, reads Clientes records
 * and prints the server date. The object is disposed however the run ends.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using KSoGalritiaBD;

namespace Example
{
    /// <summary>
    /// Does the COM caller's part: Example.exe host:port servicio usuario clave
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            KSoGalritia server = new KSoGalritia();
            try
            {
                server.Set_Appserver(args[0], args[1]);
                object datos;
                string error;
                int login = server.ProgramLogin(new object[] { args[2], args[3] }, out datos, out error);
                Console.WriteLine("Login: " + login + " " + error);
                if (login != 0)
                    return;
                Console.WriteLine("Proveedores: " + server.AS_GetProviderNames());
                int recs;
                // DBNull Params reaches the server as a one-item array holding an empty string, as
                // the tests check.
                object parametros = DBNull.Value, owner = null;
                byte[] registros = (byte[])server.AS_GetRecords("Clientes", -1, out recs, 0, "", ref parametros, ref owner);
                Console.WriteLine("Registros (" + recs + "):\n" + Encoding.UTF8.GetString(registros));
                Console.WriteLine("Fecha del servidor: " + server.BuscarFechaServidor());
            }
            catch (COMException ex)
            {
                // Server faults arrive here with the fault's text as the message.
                Console.WriteLine("Error: " + ex.Message);
            }
            finally
            {
                server.Dispose();
            }
        }
    }
}
