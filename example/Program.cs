// Plays the COM caller: creates KNmNonda (with `new`, as there is no COM here) and calls it
// through its COM interfaces. Usage: Example.exe HOST PORT USER PASSWORD
using System;
using System.Runtime.InteropServices;
using KNmNondaBD;

static class Example
{
    static void Main(string[] args)
    {
        using (var knmNonda = new KNmNonda())
        {
            IKNmNonda client = knmNonda;
            Midas.IAppServer appServer = knmNonda;
            try
            {
                client.Set_Appserver(args[0], args[1]);
                object dataOut;
                string error;
                int login = client.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out error);
                Console.WriteLine("ProgramLogin returned " + login + (login == 0 ? ", logged in" : ": " + error));
                int recsOut;
                object parameters = "Activo";
                object ownerData = "";
                object records = appServer.AS_GetRecords("Empleados", -1, out recsOut, 0, null, ref parameters, ref ownerData);
                Console.WriteLine("AS_GetRecords returned " + records + " with RecsOut " + recsOut);
                Console.WriteLine("BuscarFechaServidor returned " + client.BuscarFechaServidor());
            }
            catch (COMException ex)
            {
                Console.WriteLine("COMException: " + ex.Message);
            }
        }
    }
}
