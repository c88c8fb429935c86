/*
 * Runs a demo on a new temp SQLite file: seeds a domain, a group, a contact in that group and a
 * token, then sets Display - Language for Web at install, domain, group and user level. It prints
 * the value seen by the contact, the value seen by the domain, and each parameter listed for the
 * token.
 */
namespace Example
{
    using System;
    using System.IO;
    using SELDAREX_Context;
    using SELDAREX_Database;
    using SELDAREX_Interfaces;

    public static class Program
    {
        public static void Main()
        {
            string file = Path.Combine(Path.GetTempPath(), "backend-example.db");
            // Removes any earlier run's file so Start creates a fresh schema; a missing file is
            // not an error.
            File.Delete(file);
            CContext.Start(Path.Combine(AppContext.BaseDirectory, "Config"), "Data Source=" + file);

            CDomain domain = CContext.Database.Save(new CDomain() { Name = "Acme" }).Result;
            CGroup group = CContext.Database.Save(new CGroup() { DomainGuid = domain.Guid, Name = "Sales" }).Result;
            CContact contact = CContext.Database.Save(new CContact() { DomainGuid = domain.Guid, Name = "Ann" }).Result;
            CContext.Database.Save(new CGroupMember() { GroupGuid = group.Guid, ContactGuid = contact.Guid });
            CToken token = CContext.Database.Save(new CToken() { ContactGuid = contact.Guid }).Result;

            IParametersController parameters = CContext.Controllers.Parameters;
            parameters.SetValueForInstall("Display - Language", "en", "Web");
            parameters.SetValueForDomain("Display - Language", domain.Guid, "fr", "Web");
            parameters.SetValueForGroup("Display - Language", group.Guid, "de", "Web");
            parameters.SetValueForUser("Display - Language", contact.Guid, "it", "Web");

            // Prints it, because the user override outranks group, domain and install; the domain
            // guid on the next line sees fr.
            Console.WriteLine("contact: " + parameters.GetValue("Display - Language", "?", contact.Guid));
            Console.WriteLine("domain:  " + parameters.GetValue("Display - Language", "?", domain.Guid));
            foreach (CMiniParameter miniParameter in parameters.GetParametersByUser(token.Guid))
            {
                Console.WriteLine(miniParameter.Application + " " + miniParameter.Name + " = " + miniParameter.Value);
            }
        }
    }
}
