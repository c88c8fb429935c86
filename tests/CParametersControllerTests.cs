/*
 * Checks the parameters controller on a fresh SQLite file for each test. xUnit builds a new
 * instance per test, and its constructor starts CContext on a new temp file, seeds a domain, a
 * group, a contact in that group and the contact's token, and records every Updated signal;
 * Dispose deletes the file. Parallel runs are disabled because CContext is static and each Start
 * replaces its database and controllers. Values no test sets, such as PageSize 20 and Language en,
 * are expected to come from the Config folder given to Start.
 */
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BackEnd.Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using SELDAREX_Constants;
    using SELDAREX_Context;
    using SELDAREX_Database;
    using SELDAREX_Interfaces;

    public class CParametersControllerTests : IDisposable
    {
        private const string Language = "Display - Language";
        private const string PageSize = "Display - PageSize";

        /// <summary>
        /// A new guid per instance gives each test its own empty database file.
        /// </summary>
        private readonly string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");
        private readonly IParametersController parameters;
        private readonly List<string[]> updates = new List<string[]>();
        private readonly CDomain domain;
        private readonly CGroup group;
        private readonly CContact contact;
        private readonly CToken token;

        public CParametersControllerTests()
        {
            CContext.Start(Path.Combine(AppContext.BaseDirectory, "Config"), "Data Source=" + this.file);
            this.parameters = CContext.Controllers.Parameters;
            // Subscribes on the controllers that this Start created; handlers from earlier tests
            // sit on replaced instances.
            CContext.Controllers.Update.Updated += (what, names) => this.updates.Add(names);

            // Result holds the saved row with its new Guid; it is null if Save reported an error.
            this.domain = CContext.Database.Save(new CDomain() { Name = "Acme" }).Result;
            this.group = CContext.Database.Save(new CGroup() { DomainGuid = this.domain.Guid, Name = "Sales" }).Result;
            this.contact = CContext.Database.Save(new CContact() { DomainGuid = this.domain.Guid, Name = "Ann" }).Result;
            // The membership is what lets group overrides reach the contact.
            CContext.Database.Save(new CGroupMember() { GroupGuid = this.group.Guid, ContactGuid = this.contact.Guid });
            this.token = CContext.Database.Save(new CToken() { ContactGuid = this.contact.Guid }).Result;
        }

        public void Dispose()
        {
            File.Delete(this.file);
        }

        /// <summary>
        /// Red is 0, which the numeric case SetValueForInstall(Color, 0) relies on.
        /// </summary>
        private enum EColor
        {
            Red,
            Blue
        }

        [Fact]
        public void GetValue_UserBeatsGroupBeatsDomainBeatsInstall()
        {
            // Adds one level at a time, starting from the lowest, so each assertion shows the new
            // level winning: en, fr, de, it.
            this.parameters.SetValueForInstall(Language, "en");
            Assert.Equal("en", this.parameters.GetValue(Language, "?", this.contact.Guid));
            this.parameters.SetValueForDomain(Language, this.domain.Guid, "fr");
            Assert.Equal("fr", this.parameters.GetValue(Language, "?", this.contact.Guid));
            this.parameters.SetValueForGroup(Language, this.group.Guid, "de");
            Assert.Equal("de", this.parameters.GetValue(Language, "?", this.contact.Guid));
            this.parameters.SetValueForUser(Language, this.contact.Guid, "it");
            Assert.Equal("it", this.parameters.GetValue(Language, "?", this.contact.Guid));
            // A domain guid skips user and group overrides and sees the domain's fr; reading with
            // no guid on the next line gives the install en.
            Assert.Equal("fr", this.parameters.GetValue(Language, "?", this.domain.Guid));
            Assert.Equal("en", this.parameters.GetValue(Language, "?"));

            this.parameters.SetValueForUser("Mine", this.contact.Guid, "it");
            this.parameters.SetValueForGroup("Ours", this.group.Guid, "de");
            this.parameters.SetValueForDomain("Theirs", this.domain.Guid, "fr");
            // Each name has only an override and no install value; read with no target, each is
            // expected as null, not the caller's ?.
            Assert.Equal(new string[] { null, null, null }, new[] { "Mine", "Ours", "Theirs" }.Select(name => this.parameters.GetValue(name, "?")));
        }

        [Fact]
        public void GetValueOfT_ConvertsNumbersAndEnums_ElseGivesDefault()
        {
            // PageSize was never set, yet 20 is expected over the caller's 5, so the stored
            // default wins.
            Assert.Equal(20, this.parameters.GetValue<int>(PageSize, 5));
            this.parameters.SetValueForInstall("Color", "Blue");
            Assert.Equal(EColor.Blue, this.parameters.GetValue<EColor>("Color", EColor.Red));
            // The int 0 is stored and read back as the enum member with value 0, Red, not the
            // caller's Blue.
            this.parameters.SetValueForInstall("Color", 0);
            Assert.Equal(EColor.Red, this.parameters.GetValue<EColor>("Color", EColor.Blue));
            // many does not parse as an int, so the read falls back to the caller's 5.
            this.parameters.SetValueForUser(PageSize, this.contact.Guid, "many");
            Assert.Equal(5, this.parameters.GetValue<int>(PageSize, 5, this.contact.Guid));
        }

        [Fact]
        public void GetValue_FirstUseCreatesFromFileElseFromCallersDefault()
        {
            // Expects 20 from the known default rather than 99, while Custom, which has no other
            // default, takes the caller's 7.
            Assert.Equal("20", this.parameters.GetValue(PageSize, "99"));
            Assert.Equal("7", this.parameters.GetValue("Custom", "7"));

            // The first read stored PageSize with Category Display, the Web application guid and
            // Level 1.
            CParameter created = this.parameters.GetAll().Single(p => p.Name == PageSize);
            Assert.Equal("Display", created.Category);
            Assert.Equal(CSeldarexApplicationsGuids.Get("Web"), created.ApplicationGuid);
            Assert.Equal(1, created.Level);
        }

        [Fact]
        public void LegacyReads_ReadTheParameterThatGetValueNames()
        {
            // Category and name given separately read the same parameter as Display - Language.
            Assert.Equal("en", this.parameters.GetSettingValue("Display", "Language", "?"));
            this.parameters.SetValueForInstall(Language, "nl");
            Assert.Equal("nl", this.parameters.GetSettingValue("Display", "Language", "?"));
            Assert.Equal(20, this.parameters.GetSettingValue("Display", "PageSize", 0));

            this.parameters.SetValueForDomain(Language, this.domain.Guid, "fr");
            Assert.Equal("fr", this.parameters.GetParameterValueByDomain(this.domain.Guid, CSeldarexApplicationsGuids.Get("Web"), Language, "?"));
            // An application guid that matches nothing gives the caller's ?.
            Assert.Equal("?", this.parameters.GetParameterValueByDomain(this.domain.Guid, "unknown", Language, "?"));
        }

        [Fact]
        public void GetDefaultValue_GivesDefault_BlankAsEmpty_UnknownAsNull()
        {
            // Both reads create the parameters so that GetDefaultValue has rows to read; Mail -
            // Signature is expected blank, and Unknown, never created, gives null.
            this.parameters.GetValue(PageSize, "?");
            this.parameters.GetValue("Mail - Signature", "?");
            Assert.Equal("20", this.parameters.GetDefaultValue(PageSize));
            Assert.Equal("", this.parameters.GetDefaultValue("Mail - Signature"));
            Assert.Null(this.parameters.GetDefaultValue("Unknown"));
        }

        [Fact]
        public void SetValueForInstall_ReplacesTheDefault()
        {
            // The int 40 is stored as the text 40 in the install default.
            this.parameters.SetValueForInstall(PageSize, 40);
            Assert.Equal("40", this.parameters.GetDefaultValue(PageSize));
        }

        [Fact]
        public void SetValueForDomain_SetTwice_KeepsOneOverride()
        {
            this.parameters.SetValueForDomain(Language, this.domain.Guid, "fr");
            this.parameters.SetValueForDomain(Language, this.domain.Guid, "es");
            Assert.Equal("es", this.parameters.GetValue(Language, "?", this.domain.Guid));
            // The second call updates the single override row instead of adding another.
            Assert.Single(CContext.Database.Queryable<CTargetedParameter>());
        }

        [Fact]
        public void SetValuesForGroup_SetsEachForTheGroupsMembers()
        {
            this.parameters.SetValuesForGroup(this.group.Guid, new CMiniParameter[]
            {
                new CMiniParameter() { Application = "Web", Name = Language, Value = "de" },
                new CMiniParameter() { Name = PageSize, Value = "30" },
            });
            Assert.Equal("de", this.parameters.GetValue(Language, "?", this.contact.Guid));
            Assert.Equal(30, this.parameters.GetValue(PageSize, 0, this.contact.Guid));
        }

        [Fact]
        public void SetParameter_SetsTheUsersValue()
        {
            Assert.Equal(0, this.parameters.SetParameter(this.contact.Guid, new CMiniParameter() { Name = Language, Value = "it" }));
            Assert.Equal("it", this.parameters.GetValue(Language, "?", this.contact.Guid));
            // The stored override takes the contact's domain, which is Acme's guid.
            Assert.Equal(this.domain.Guid, CContext.Database.Queryable<CTargetedParameter>().Single().DomainGuid);
        }

        [Fact]
        public void ParametersByToken_AreSetAndListed()
        {
            // Creates PageSize so that the token's list holds its install 20 beside the user's it
            // for Language.
            this.parameters.GetValue(PageSize, "?");
            Assert.Equal(0, this.parameters.SetParametersForUser(this.token.Guid, new CMiniParameter[] { new CMiniParameter() { Name = Language, Value = "it" } }));

            CMiniParameter[] miniParameters = this.parameters.GetParametersByUser(this.token.Guid);
            Assert.Equal(new[] { "Web Display 20", "Web Display it" }, miniParameters.Select(m => m.Application + " " + m.Category + " " + m.Value));
        }

        [Fact]
        public void ParametersByToken_UnknownToken_GivesNullAndMinusTen()
        {
            Assert.Null(this.parameters.GetParametersByUser("unknown"));
            // An unknown token gives null for the list and -10 for the set.
            Assert.Equal(-10, this.parameters.SetParametersForUser("unknown", new CMiniParameter[] { new CMiniParameter() { Name = Language, Value = "it" } }));
        }

        [Fact]
        public void GetAllAndGetByApplication_ListParameters()
        {
            this.parameters.GetValue(Language, "?");
            this.parameters.GetValue("Session - TimeoutMinutes", "?");
            Assert.Equal(2, this.parameters.GetAll().Length);
            // Only Language is under Web; Session - TimeoutMinutes is expected under another
            // application.
            Assert.Equal(Language, this.parameters.GetByApplication("Web").Single().Name);
        }

        [Fact]
        public void GetParameter_ReadsTheUsersValueInTheDomain()
        {
            this.parameters.SetValueForUser(Language, this.contact.Guid, "it");
            CMiniParameter miniParameter = this.parameters.GetParameter(Language, this.contact.Guid, this.domain.Guid);
            Assert.Equal("Web", miniParameter.Application);
            Assert.Equal("it", miniParameter.Value);
            // In another domain the user's it does not apply, so the install en is read.
            Assert.Equal("en", this.parameters.GetParameter(Language, this.contact.Guid, "other").Value);
        }

        [Fact]
        public void GetTargetedParametersByParameter_LabelsAndSortsByLabel()
        {
            this.parameters.SetValueForGroup(Language, this.group.Guid, "de");
            this.parameters.SetValueForDomain(Language, this.domain.Guid, "fr");
            this.parameters.SetValueForUser(Language, this.contact.Guid, "it");
            string guidParameter = this.parameters.GetAll().Single().Guid;

            CTargetedParameter[] targetedParameters = this.parameters.GetTargetedParametersByParameter(guidParameter, this.domain.Guid);
            // Labels come from the domain, contact and group names, and the list is expected
            // sorted by label: Acme, Ann, Sales.
            Assert.Equal(new[] { "Acme fr", "Ann it", "Sales de" }, targetedParameters.Select(tp => tp.GuidWhoLabel + " " + tp.Value));
        }

        [Fact]
        public void Save_StoresAndSignalsTheParameter()
        {
            CParameter parameter = this.parameters.Save(new CParameter() { Name = "Saved", DefaultValue = "1" }).Result;
            // GuidWhoType is left at its default, User (0), so the value applies to the contact
            // directly.
            this.parameters.SaveTargetedParameter(new CTargetedParameter() { ParameterGuid = parameter.Guid, GuidWho = this.contact.Guid, Value = "2" });

            Assert.Equal("2", this.parameters.GetValue("Saved", "?", this.contact.Guid));
            // Each of the two saves signals once with the parameter's name.
            Assert.Equal(new[] { "Saved", "Saved" }, this.updates.Select(names => names.Single()));
        }

        [Fact]
        public void SaveTargetedParameter_EmptyParameterGuid_StoresNothing()
        {
            CResult<CTargetedParameter> result = this.parameters.SaveTargetedParameter(new CTargetedParameter() { GuidWho = this.contact.Guid, Value = "2" });
            Assert.Equal("empty_parameter_guid_when_saving_targetedparameter", result.ErrorMessage);
            Assert.Empty(CContext.Database.Queryable<CTargetedParameter>());
        }

        [Fact]
        public void Delete_RemovesParametersAndOverrides_SignallingOverrides()
        {
            this.parameters.SetValueForUser(Language, this.contact.Guid, "it");
            string guidTargetedParameter = CContext.Database.Queryable<CTargetedParameter>().Single().Guid;
            // Drops the setter's signal so that only the delete's signal is counted.
            this.updates.Clear();

            Assert.Null(this.parameters.DeleteTargetedParameters(new[] { guidTargetedParameter }).ErrorMessage);
            Assert.Empty(CContext.Database.Queryable<CTargetedParameter>());
            // Deleting an override signals the name of its parameter.
            Assert.Equal(new[] { Language }, this.updates.Single());

            Assert.Null(this.parameters.Delete(new[] { this.parameters.GetAll().Single().Guid }).ErrorMessage);
            Assert.Empty(this.parameters.GetAll());
        }

        [Fact]
        public void DatabaseDelete_DeletesEveryBatch()
        {
            CContext.Database.Save(new CDomain() { Name = "Other" });
            CContext.Database.Save(new CDomain() { Name = "Third" });
            string[] guids = CContext.Database.Queryable<CDomain>().Select(d => d.Guid).ToArray();

            // Three guids with batch size 2 make chunks of 2 and 1, so two delete statements run;
            // all rows are expected gone.
            Assert.Null(CContext.Database.Delete<CDomain>(guids, 2).ErrorMessage);
            Assert.Empty(CContext.Database.Queryable<CDomain>());
        }
    }
}
