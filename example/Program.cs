/*
 * Runs the update check against a fixed server address, then prints the version held in
 * TUpdate.Var.
 */
using System;
using MailSend.Update;

namespace MailSend.Example
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            TUpdate.CheckUpdate(1, "http://www.vendor.example/");
            Console.WriteLine("Version {0} is current.", TUpdate.Var);
        }
    }
}
