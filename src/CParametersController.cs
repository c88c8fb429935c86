/*
 * Stores named settings, each with a default value, plus per-target overrides keyed by a user,
 * group or domain guid. Every read or write first resolves the setting through getParameter, which
 * finds the row by name (and by application guid when one is given) or creates it under a
 * type-wide lock, seeding it from DefaultParameters.xml or from the caller's value. Reads gather
 * the caller's own guid, its domain and its groups, and take the matching override that comes
 * first in GuidWhoType order, else the stored default. Writes find or create the single override
 * per parameter and target guid, then save it through SaveTargetedParameter, which signals an
 * update under the parameter's name.
 */
namespace ElvoLix
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Xml.Linq;
    using SELDAREX_Constants;
    using SELDAREX_Context;
    using SELDAREX_Database;
    using SELDAREX_Interfaces;
    using SELDAREX_Logger;

    public class CParametersController : IParametersController
    {
        #region Existing Controller's functions

        [Obsolete("Use : .GetValue<T>( category + \" - \" + name , defaultValue )")]
        public T GetSettingValue<T>(string category, string name, T defaultValue)
        {
            // The legacy pair is folded into one name, e.g. category "Mail" and name "Port" become
            // "Mail - Port", and looked up without a target or application.
            return this.GetValue<T>(category + " - " + name, defaultValue);
        }

        [Obsolete("Use : .GetValue( category + \" - \" + name , defaultValue )")]
        public string GetSettingValue(string category, string name, string defaultValue)
        {
            // Goes through the generic form with T = string, so the Convert.ChangeType step leaves
            // the text unchanged.
            return this.GetSettingValue<string>(category, name, defaultValue);
        }

        [Obsolete("Use : .GetValue( name , defaultValue , guidDomain , applicationShortName )")]
        public string GetParameterValueByDomain(string guidDomain, string guidApplication, string name, string defaultValue)
        {
            try
            {
                // Parse turns the application guid into the text that is passed on as the
                // application short name argument; an exception here or below returns the caller's
                // default.
                string finalGuidApp = CSeldarexApplicationsGuids.Parse(guidApplication);
                return this.GetValue<string>(name, defaultValue, guidDomain, finalGuidApp);
            }
            catch (Exception ex)
            {
                CLogger.Error(ex);
                return defaultValue;
            }
        }

        #endregion

        #region Main IParameters Interface Functions

        /// <summary>
        /// Gets the default value of any given parameter name.
        /// </summary>
        /// <param name="parameterName">The parameter name.</param>
        /// <returns>The default value of the parameter (if exists), else returns null.</returns>
        public string GetDefaultValue(string parameterName)
        {
            try
            {
                // Matches by name only, across all applications, and takes the first row; unlike
                // getParameter it never creates a missing parameter.
                CParameter parameter = CContext.Database.Queryable<CParameter>().FirstOrDefault(u => u.Name == parameterName);
                if (parameter != null)
                {
                    // A stored default that is null, empty or whitespace comes back as an empty
                    // string, so null is left to mean "not found or failed".
                    return string.IsNullOrWhiteSpace(parameter.DefaultValue) ? string.Empty : parameter.DefaultValue;
                }
            }
            catch (Exception ex)
            {
                CLogger.Error(ex);
            }
            // Reached when no row has that name or the query threw.
            return null;
        }

        /// <summary>
        /// Gets the value of any given parameter name.
        /// </summary>
        /// <param name="parameterName">The parameter name.</param>
        /// <param name="defaultValue">The default value of the parameter.</param>
        /// <param name="guidUserOrDomain">The guid of user or domain.</param>
        /// <param name="applicationShortName">The short name of application.</param>
        /// <returns>Value of parameter by parameterName</returns>
        public string GetValue(string parameterName, string defaultValue, string guidUserOrDomain = null, string applicationShortName = null)
        {
            try
            {
                // Ensures the parameter row exists; the caller's default is only used when the row
                // and the XML entry are both missing, in which case it becomes the new row's
                // stored default.
                CParameter parameter = this.getParameter(
                    applicationShortName
                , parameterName
                , defaultValue);

                CTargetedParameter targetedParameter = null;
                // Without a target guid no overrides are looked at and the stored default is
                // returned.
                if (guidUserOrDomain != null)
                {
                    var guidsWhos = new List<string>();

                    // Groups are requested for the guid even when it is a domain guid; a null
                    // reply just adds no group guids.
                    var guidsGroups = CContext.Controllers.Admin.GetGroupsGuidsByUser( guidUserOrDomain );
                    // The domain is taken from the contact row with this guid; a domain guid has
                    // no contact row, so this stays null and only the guid itself is used.
                    var domainGuid  = CContext.Database.Queryable<CContact>().Where( u => u.Guid == guidUserOrDomain ).Select( u => u.DomainGuid ).FirstOrDefault();
                    // The order of the candidate list does not matter, because the query below
                    // picks by GuidWhoType, not by position in this list.
                    guidsWhos.Add( guidUserOrDomain );
                    if( domainGuid != null)
                    {
                        guidsWhos.Add( domainGuid );
                    }

                    if( guidsGroups != null )
                    {
                        guidsWhos.AddRange( guidsGroups );
                    }

                    // E.g. user U in domain D and groups G1, G2 gives candidates [U, D, G1, G2];
                    // if overrides exist for D and G1, the one whose GuidWhoType sorts first wins,
                    // and the others are ignored.
                    targetedParameter = CContext.Database.Queryable<CTargetedParameter>().Where(
                        tg => // set just for symmetric indentation
                              tg.ParameterGuid == parameter.Guid
                           && guidsWhos.Contains( tg.GuidWho ) ).OrderBy( tg => tg.GuidWhoType ).FirstOrDefault();
                }

                // Once the row exists, its stored DefaultValue is returned rather than the
                // caller's defaultValue, which only matters on the exception path below.
                return
                    (targetedParameter == null)
                        ? parameter.DefaultValue
                        : targetedParameter.Value;
            }
            catch (Exception ex)
            {
                CLogger.Error(ex);
                // Any failure, including a missing DefaultParameters.xml or a failed save in
                // getParameter, ends here with the caller's default.
                return defaultValue;
            }
        }

        /// <summary>
        /// Gets the value of any given parameter name.
        /// </summary>
        /// <typeparam name="T">The type of parameter</typeparam>
        /// <param name="parameterName">The parameter name.</param>
        /// <param name="defaultValue">The default value of the parameter.</param>
        /// <param name="guidUserOrDomain">The guid of user or domain.</param>
        /// <param name="applicationShortName">The short name of application.</param>
        /// <returns>Value of parameter by parameterName</returns>
        public T GetValue<T>(string parameterName, T defaultValue, string guidUserOrDomain = null, string applicationShortName = null)
        {
            try
            {
                // The typed default is turned to text with ToString so it can seed a newly created
                // row; a null default passes null.
                string data = this.GetValue(parameterName, (defaultValue == null) ? null : defaultValue.ToString(), guidUserOrDomain, applicationShortName);
                if (typeof(T).IsEnum)
                {
                    // Enum.Parse accepts a member name or a numeric string; a null or unknown
                    // value throws and the catch returns defaultValue.
                    return (T)Enum.Parse(typeof(T), data);
                }

                // Convert.ChangeType uses the current culture, e.g. "42" with T = int gives 42,
                // while "abc" throws FormatException and falls back to defaultValue; a null value
                // throws for value types for the same result.
                return (T)Convert.ChangeType(data, typeof(T));
            }
            catch (Exception ex)
            {
                CLogger.Error(ex);
                // Errors are logged and swallowed, so callers never see a conversion failure, only
                // the default.
                return defaultValue;
            }
        }

        /// <summary>
        /// Sets the value for install.
        /// </summary>
        /// <param name="parameterName">The parameter name.</param>
        /// <param name="value">The value.</param>
        /// <param name="applicationShortName">The short name of application.</param>
        public void SetValueForInstall(string parameterName, string value, string applicationShortName = null)
        {
            try
            {
                // Passing the new value as the fallback default means a freshly created row
                // already holds it before the explicit assignment below.
                CParameter parameter = this.getParameter(
                    applicationShortName,
                    parameterName,
                    value);

                // This overwrites whatever default came from the XML file or an earlier install.
                parameter.DefaultValue = value;
                // Save also signals an update under the parameter name so listeners can refresh.
                this.Save(parameter);
            }
            catch (Exception ex)
            {
                CLogger.Error(ex);
            }
        }

        /// <summary>
        /// Sets the value for domain.
        /// </summary>
        /// <param name="parameterName">The parameter name.</param>
        /// <param name="guidDomain">The guid of domain.</param>
        /// <param name="value">The value.</param>
        /// <param name="applicationShortName">The short name of application.</param>
        public void SetValueForDomain(string parameterName, string guidDomain, string value, string applicationShortName = null)
        {
            try
            {
                // A null fallback means a parameter unknown to both the database and the XML file
                // is created with a null default.
                CParameter parameter = this.getParameter(
                    applicationShortName,
                    parameterName,
                    null);

                // The existing override is matched on parameter and target guid only, so there is
                // at most one override per pair that these setters keep updating.
                CTargetedParameter targetedParameter =
                    CContext.Database.Queryable<CTargetedParameter>().Where( tg =>
                           tg.ParameterGuid == parameter.Guid
                        && tg.GuidWho       == guidDomain ).FirstOrDefault();

                // A new domain override uses the domain guid both as its target and as its
                // DomainGuid; an existing override keeps its fields and only gets the new value.
                if (targetedParameter == null)
                {
                    targetedParameter = new CTargetedParameter();
                    targetedParameter.GuidWho = guidDomain;
                    targetedParameter.GuidWhoType = EGuidType.Domain;
                    targetedParameter.ParameterGuid = parameter.Guid;
                    targetedParameter.DomainGuid = guidDomain;
                }

                targetedParameter.Value = value;
                // The save result is discarded, so a failed save is logged inside
                // SaveTargetedParameter and otherwise goes unnoticed here.
                this.SaveTargetedParameter(targetedParameter);
            }
            catch (Exception ex)
            {
                CLogger.Error(ex);
            }
        }

        /// <summary>
        /// Sets the value for user.
        /// </summary>
        /// <param name="parameterName">The parameter name.</param>
        /// <param name="guidUser">The guid of user.</param>
        /// <param name="value">The value.</param>
        /// <param name="applicationShortName">The short name of application.</param>
        /// <returns>true if the override was saved.</returns>
        public bool SetValueForUser(string parameterName, string guidUser, string value, string applicationShortName = null)
        {
            try
            {
                // The user's domain is read up front so a newly created override can be filed
                // under that domain; it is null when the guid is not a contact.
                string domainGuid = CContext.Database.Queryable<CContact>().Where(u => u.Guid == guidUser).Select(u => u.DomainGuid).FirstOrDefault();

                CParameter parameter = this.getParameter(
                    applicationShortName,
                    parameterName,
                    null);

                CTargetedParameter targetedParameter =
                    CContext.Database.Queryable<CTargetedParameter>().Where( tg =>
                           tg.ParameterGuid == parameter.Guid
				        && tg.GuidWho       == guidUser ).FirstOrDefault();

                if (targetedParameter == null)
                {
                    targetedParameter = new CTargetedParameter();
                    targetedParameter.GuidWho = guidUser;
                    targetedParameter.GuidWhoType = EGuidType.User;
                    targetedParameter.ParameterGuid = parameter.Guid;
                    targetedParameter.DomainGuid = domainGuid;
                }

                targetedParameter.Value = value;
                // Success means the save reported no error message; an exception anywhere in this
                // method gives false instead.
                return string.IsNullOrEmpty(this.SaveTargetedParameter(targetedParameter).ErrorMessage);
            }
            catch (Exception ex)
            {
                CLogger.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// Sets the value for group.
        /// </summary>
        /// <param name="parameterName">The parameter name.</param>
        /// <param name="guidGroup">The guid of group.</param>
        /// <param name="value">The value.</param>
        /// <param name="applicationShortName">The short name of application.</param>
        public void SetValueForGroup(string parameterName, string guidGroup, string value, string applicationShortName = null)
        {
            try
            {
                // Same pattern as the user setter, but the domain comes from the group row.
                string domainGuid = CContext.Database.Queryable<CGroup>().Where(g => g.Guid == guidGroup).Select(g => g.DomainGuid).FirstOrDefault();

                CParameter parameter = this.getParameter(
                    applicationShortName,
                    parameterName,
                    null);

                CTargetedParameter targetedParameter =
                    CContext.Database.Queryable<CTargetedParameter>().Where( tg =>
                           tg.ParameterGuid == parameter.Guid
				        && tg.GuidWho       == guidGroup ).FirstOrDefault();

                if (targetedParameter == null)
                {
                    targetedParameter = new CTargetedParameter();
                    targetedParameter.GuidWho = guidGroup;
                    targetedParameter.GuidWhoType = EGuidType.Group;
                    targetedParameter.ParameterGuid = parameter.Guid;
                    targetedParameter.DomainGuid = domainGuid;
                }

                targetedParameter.Value = value;
                this.SaveTargetedParameter(targetedParameter);
            }
            catch (Exception ex)
            {
                CLogger.Error(ex);
            }
        }

        public void SetValuesForGroup(string guidGroup, CMiniParameter[] miniParameters)
        {
            try
            {
                // Each SetValueForGroup call catches its own errors, so one bad entry does not
                // stop the rest; the outer catch covers a null array.
                foreach (var miniParameter in miniParameters)
                {
                    this.SetValueForGroup(miniParameter.Name, guidGroup, miniParameter.Value, miniParameter.Application);
                }
            }
            catch (Exception ex)
            {
                CLogger.Error(ex);
            }
        }

        /// <summary>
        /// Sets the value for install.
        /// </summary>
        /// <typeparam name="T">The type of parameter</typeparam>
        /// <param name="parameterName">The parameter name.</param>
        /// <param name="value">The value.</param>
        /// <param name="applicationShortName">The short name of application.</param>
        public void SetValueForInstall<T>(string parameterName, T value, string applicationShortName = null)
        {
            // Values are stored as text via ToString, so a type whose ToString is not parseable by
            // GetValue<T> will not round-trip; null stays null.
            this.SetValueForInstall(parameterName, (value == null) ? null : value.ToString(), applicationShortName);
        }

        /// <summary>
        /// Sets the value for domain.
        /// </summary>
        /// <typeparam name="T">The type of parameter</typeparam>
        /// <param name="parameterName">The parameter name.</param>
        /// <param name="guidDomain">The guid of domain.</param>
        /// <param name="value">The value.</param>
        /// <param name="applicationShortName">The short name of application.</param>
        public void SetValueForDomain<T>(string parameterName, string guidDomain, T value, string applicationShortName = null)
        {
            // Delegates with the value as text; the same ToString rule applies.
            this.SetValueForDomain(parameterName, guidDomain, (value == null) ? null : value.ToString(), applicationShortName);
        }

        /// <summary>
        /// Sets the value for user.
        /// </summary>
        /// <typeparam name="T">The type of parameter</typeparam>
        /// <param name="parameterName">The parameter name.</param>
        /// <param name="guidUser">The guid of user.</param>
        /// <param name="value">The value.</param>
        /// <param name="applicationShortName">The short name of application.</param>
        public void SetValueForUser<T>(string parameterName, string guidUser, T value, string applicationShortName = null)
        {
            // The bool result of the string overload is dropped here.
            this.SetValueForUser(parameterName, guidUser, (value == null) ? null : value.ToString(), applicationShortName);
        }

        /// <summary>
        /// Sets the value for group.
        /// </summary>
        /// <typeparam name="T">The type of parameter</typeparam>
        /// <param name="parameterName">The parameter name.</param>
        /// <param name="guidGroup">The guid of group.</param>
        /// <param name="value">The value.</param>
        /// <param name="applicationShortName">The short name of application.</param>
        public void SetValueForGroup<T>(string parameterName, string guidGroup, T value, string applicationShortName = null)
        {
            // Delegates with the value as text; the same ToString rule applies.
            this.SetValueForGroup(parameterName, guidGroup, (value == null) ? null : value.ToString(), applicationShortName);
        }

        /// <summary>
        /// Gets the parameters by user.
        /// </summary>
        /// <param name="guidToken">The guid token of user.</param>
        /// <returns>The parameters.</returns>
        public CMiniParameter[] GetParametersByUser(string guidToken)
        {
            try
            {
                // The token is resolved to a contact first; every guid that can carry an override
                // for this user is then gathered: the user, the user's domain and the user's
                // groups.
                CContact user        = CContext.Controllers.Tokens.GetUserByToken(guidToken, true);
                string[] guidsGroups = CContext.Controllers.Admin.GetGroupsGuidsByUser(user.Guid);

                var guids = new List<string>();
                guids.Add(user.Guid);
                guids.Add(user.DomainGuid);
                // A null group list makes AddRange throw, which the catch turns into a null
                // result.
                guids.AddRange(guidsGroups);

                // Only parameters with both a category and an application guid are listed.
                List<CParameter>        parameters        = CContext.Database.Queryable<CParameter>()
                    .Where        ( p  => p.Category  != null
                                       && p.ApplicationGuid != null ).ToList();
                // All candidate overrides are loaded in one query, already sorted by GuidWhoType,
                // so the per-parameter FirstOrDefault below applies the same precedence as
                // GetValue.
                List<CTargetedParameter> targetedParameters = CContext.Database.Queryable<CTargetedParameter>()
                    .Where        ( tp => guids.Contains(tp.GuidWho))
                    .OrderBy      ( tp => tp.GuidWhoType ).ToList();

                List<CMiniParameter> miniParameters = new List<CMiniParameter>();

                foreach (CParameter parameter in parameters)
                {
                    string application = CSeldarexApplicationsGuids.Parse(parameter.ApplicationGuid);

                    // Filtering keeps the sorted order, so the first match is the winning
                    // override.
                    CTargetedParameter targetedParameter =   targetedParameters
                        .Where                 ( tp => tp.ParameterGuid == parameter.Guid )
                        .FirstOrDefault        ();

                    string value = targetedParameter == null
                        ? parameter.DefaultValue
                        : targetedParameter.Value;

                    miniParameters.Add(new CMiniParameter()
                    {
                        Application = application,
                        Category = parameter.Category,
                        Name = parameter.Name,
                        Value = value
                    });
                }

                // The array has one entry per listed parameter, whether its value comes from an
                // override or from the stored default.
                return miniParameters.ToArray();
            }
            catch (Exception e)
            {
                CLogger.Error(e);
                // Null signals failure, as opposed to an empty array when no parameters qualify.
                return null;
            }
        }

        /// <summary>
        /// Sets the parameters for user.
        /// </summary>
        /// <param name="guidToken">The guid token of user.</param>
        /// <param name="miniParameters">The mini parameters.</param>
        /// <returns>0 if success, else returns error code</returns>
        public int SetParametersForUser(string guidToken, CMiniParameter[] miniParameters)
        {
            try
            {
                CContact user = CContext.Controllers.Tokens.GetUserByToken(guidToken, true);
                // Stays 0 unless some save fails; an empty array therefore returns 0.
                int result = 0;

                foreach (CMiniParameter miniParameter in miniParameters)
                {
                    // No application is passed, so each parameter is resolved by name only; a
                    // failure does not stop the loop.
                    if (!this.SetValueForUser(miniParameter.Name, user.Guid, miniParameter.Value))
                    {
                        // Any single failure makes the whole call report -10, with no hint of
                        // which entry failed.
                        result = -10;
                    }
                }

                return result;
            }
            catch (Exception ex)
            {
                CLogger.Error(ex);
                return -10;
            }
        }

        public CParameter[] GetAll()
        {
            CParameter[] parameters = null;
            try
            {
                // On error the null initial value is returned rather than an empty array.
                parameters = CContext.Database.Queryable<CParameter>().ToArray();
            }
            catch (Exception ex)
            {
                CLogger.Error(ex);
            }
            return parameters;
        }

        public CParameter[] GetByApplication(string applicationShortName)
        {
            CParameter[] parameters = null;
            try
            {
                // The short name is turned into its application guid first; rows are then filtered
                // on that guid.
                string guidApplication = CSeldarexApplicationsGuids.Get(applicationShortName);
                parameters =
                    CContext.Database.Queryable<CParameter>()
                    .Where( s => s.ApplicationGuid == guidApplication )
                    .ToArray();
            }
            catch (Exception ex)
            {
                CLogger.Error(ex);
            }
            return parameters;
        }

        public CMiniParameter GetParameter(string parameterName, string guidUser, string guidDomain)
        {
            // No try/catch here, so database errors and unknown names surface to the caller
            // instead of being logged.
            CParameter parameter =
                    CContext.Database.Queryable<CParameter>()
                    .FirstOrDefault( u => u.Name == parameterName );

            string application = CSeldarexApplicationsGuids.Parse(parameter.ApplicationGuid);

            // Only an override with exactly this domain and target guid counts; group and domain
            // overrides of the user are not considered, and no row is created.
            CTargetedParameter targetedParameter =
                CContext.Database.Queryable<CTargetedParameter>().Where( tp =>
                       tp.ParameterGuid == parameter.Guid
                    && tp.DomainGuid    == guidDomain
                    && tp.GuidWho       == guidUser ).FirstOrDefault();

            string value = targetedParameter == null
                ? parameter.DefaultValue
                : targetedParameter.Value;

            var result = new CMiniParameter()
            {
                Application = application,
                Category = parameter.Category,
                Name = parameter.Name,
                Value = value
            };

            return result;
        }

        public int SetParameter(string guidUser, CMiniParameter miniParameter)
        {
            try
            {
                // Maps the bool of SetValueForUser to the 0 / -10 codes used by
                // SetParametersForUser; the name is resolved without an application.
                return this.SetValueForUser(miniParameter.Name, guidUser, miniParameter.Value) ? 0 : -10;
            }
            catch (Exception ex)
            {
                CLogger.Error(ex);
                return -10;
            }
        }

        /// <summary>
        /// Gets the targeted parameters of a parameter within a domain.
        /// </summary>
        /// <param name="guidParameter">The guid of the parameter.</param>
        /// <param name="guidDomain">The guid of domain.</param>
        public CTargetedParameter[] GetTargetedParametersByParameter(string guidParameter, string guidDomain)
        {
            CTargetedParameter[] targetedParameters = null;
            try
            {
                // Returns every override of the parameter filed under the domain, whatever its
                // target type.
                targetedParameters = CContext.Database.Queryable<CTargetedParameter>().Where( tp =>
                       tp.ParameterGuid == guidParameter
                    && tp.DomainGuid    == guidDomain ).ToArray();

                if (targetedParameters != null)
                {
                    // Target guids are split by type because the label lookup in the admin
                    // controller is done per type.
                    string[] guidsUser =      targetedParameters.Where( tp => tp.GuidWhoType == EGuidType.User ).Select( tp => tp.GuidWho ).ToArray();
                    string[] guidsGroups =    targetedParameters.Where( tp => tp.GuidWhoType == EGuidType.Group).Select( tp => tp.GuidWho ).ToArray();
                    string[] guidsDomain =    targetedParameters.Where( tp => tp.GuidWhoType == EGuidType.Domain).Select( tp => tp.GuidWho ).ToArray();

                    var miniDatas = new List<CMiniData>();

                    // Each type is looked up only when it has guids, and empty or null replies are
                    // skipped.
                    if( guidsUser != null && guidsUser.Length > 0)
                    {
                        CMiniData[] miniDatasUser = CContext.Controllers.Admin.GetMiniData(EGuidType.User, guidsUser);
                        if (miniDatasUser != null && miniDatasUser.Length > 0)
                        {
                            miniDatas.AddRange(miniDatasUser);
                        }
                    }

                    if( guidsGroups != null && guidsGroups.Length > 0)
                    {
                        CMiniData[] miniDatasGroups = CContext.Controllers.Admin.GetMiniData(EGuidType.Group, guidsGroups);
                        if (miniDatasGroups != null && miniDatasGroups.Length > 0)
                        {
                            miniDatas.AddRange(miniDatasGroups);
                        }
                    }

                    if( guidsDomain != null && guidsDomain.Length > 0)
                    {
                        CMiniData[] miniDatasDomain = CContext.Controllers.Admin.GetMiniData(EGuidType.Domain, guidsDomain);
                        if (miniDatasDomain != null && miniDatasDomain.Length > 0)
                        {
                            miniDatas.AddRange(miniDatasDomain);
                        }
                    }

                    // Each override gets the label of its target; it stays null when no label came
                    // back for that guid.
                    foreach (CTargetedParameter targetedParameter in targetedParameters)
                    {
                        targetedParameter.GuidWhoLabel =
                            miniDatas
                            .Where                 ( md => md.Guid == targetedParameter.GuidWho )
                            .Select                ( md => md.Label )
                            .FirstOrDefault        ();
                    }

                    // Sorting by label puts overrides with a null label first, since the default
                    // string comparer orders null before any text.
                    targetedParameters = targetedParameters.OrderBy(tp => tp.GuidWhoLabel).ToArray();
                }

            }
            catch (Exception ex)
            {
                CLogger.Error(ex);
            }

            // If a label lookup throws after the query, the unlabelled, unsorted array from the
            // query is still returned.
            return targetedParameters;
        }

        /// <summary>
        /// Saves the parameter.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <returns>Save Result.</returns>
        public CResult<CParameter> Save(CParameter parameter)
        {
            CResult<CParameter> result = new CResult<CParameter>();
            try
            {
                // The database result is returned as is; the update signal below is sent once the
                // save call returns without throwing, whatever that result holds.
                result = CContext.Database.Save(parameter);

                // A parameter without a name is saved but triggers no update signal.
                if (!string.IsNullOrWhiteSpace(parameter.Name))
                {
                    CContext.Controllers.Update.SignalUpdate(EUpdateWhat.Parameter, parameter.Name, true);
                }
            }
            catch (Exception ex)
            {
                // Exceptions become the result's error message, so callers check ErrorMessage
                // rather than catching.
                result.ErrorMessage = ex.Message;
                CLogger.Error(ex);
            }
            return result;
        }

        /// <summary>
        /// Saves the parameter.
        /// </summary>
        /// <param name="targetedParameter">The targeted parameter.</param>
        /// <returns>Save Result.</returns>
        public CResult<CTargetedParameter> SaveTargetedParameter(CTargetedParameter targetedParameter)
        {
            CResult<CTargetedParameter> result = new CResult<CTargetedParameter>();
            try
            {
                // An override must point at a parameter; this is checked before any database call
                // and reported through the error message.
                if (string.IsNullOrEmpty(targetedParameter.ParameterGuid))
                {
                    throw new CSeldarexException("empty_parameter_guid_when_saving_targetedparameter");
                }

                // The name is looked up after saving, from the parameter row, because the override
                // row does not carry the name needed for the update signal.
                result = CContext.Database.Save<CTargetedParameter>(targetedParameter);

                string parameterName =
                    CContext.Database.Queryable<CParameter>().Where(p => p.Guid == targetedParameter.ParameterGuid).Select(p => p.Name)
                    .FirstOrDefault();

                if (!string.IsNullOrWhiteSpace(parameterName))
                {
                    CContext.Controllers.Update.SignalUpdate(EUpdateWhat.Parameter, parameterName, true);
                }
            }
            catch (Exception ex)
            {
                result.ErrorMessage = ex.Message;
                CLogger.Error(ex);
            }
            return result;
        }

        /// <summary>
        /// Delete parameters.
        /// </summary>
        /// <param name="guidsParameters">Guids of CParameters</param>
        /// <returns>Delete Result.</returns>
        public CResult Delete(string[] guidsParameters)
        {
            CResult result = new CResult();
            try
            {
                // Only parameter rows are deleted here, and no update signal is sent, unlike
                // DeleteTargetedParameters.
                result = CContext.Database.Delete<CParameter>(guidsParameters, 10000);
            }
            catch (Exception ex)
            {
                result.ErrorMessage = ex.Message;
                CLogger.Error(ex);
            }
            return result;
        }

        /// <summary>
        /// Delete targeted parameters.
        /// </summary>
        /// <param name="guidsTargetedParameters">Guids of guidsTargetedParameters</param>
        /// <returns>Delete Result.</returns>
        public CResult DeleteTargetedParameters(string[] guidsTargetedParameters)
        {
            CResult result = new CResult();
            try
            {
                // The parameter guids are read before deleting, since the override rows are needed
                // to find which parameters to signal.
                var guidsParameters = CContext.Database.Queryable<CTargetedParameter>()
                    .Where( tp => guidsTargetedParameters.Contains( tp.Guid ) ).Select( tp => tp.ParameterGuid ).ToArray();

                // The guids that found no row give no parameter guid, so they add nothing to the
                // signal below.
                result = CContext.Database.Delete<CTargetedParameter>(guidsTargetedParameters, 10000);

                if (guidsParameters != null && guidsParameters.Length > 0)
                {
                    var parameterNames = CContext.Database.Queryable<CParameter>()
                            .Where( p => guidsParameters.Contains(p.Guid) ).Select( p => p.Name ).ToArray();

                    if (parameterNames != null && parameterNames.Length > 0)
                    {
                        // One signal carries all affected parameter names; duplicates are possible
                        // when several deleted overrides belong to the same parameter.
                        CContext.Controllers.Update.SignalUpdate(EUpdateWhat.Parameter, parameterNames);
                    }
                }
            }
            catch (Exception ex)
            {
                result.ErrorMessage = ex.Message;
                CLogger.Error(ex);
            }
            return result;
        }

        #endregion

        #region Private & Internal Methods

        /// <summary>
        /// Gets the parameter.
        /// </summary>
        /// <param name="parameterName">The parameter name.</param>
        /// <param name="defaultValue">The default value.</param>
        /// <returns>CParameter</returns>
        private CParameter getParameter(string parameterName, string defaultValue)
        {
            // A null short name makes the lookup match by name alone.
            return this.getParameter(null, parameterName, defaultValue);
        }

        /// <summary>
        /// Gets the parameter.
        /// </summary>
        /// <param name="applicationShortName">The short name of application.</param>
        /// <param name="parameterName">The parameter name.</param>
        /// <param name="defaultValue">The default value.</param>
        /// <returns>CParameter</returns>
        private CParameter getParameter(string applicationShortName, string parameterName, string defaultValue)
        {
            {
                CParameter parameter;

                // The type-wide lock serialises find-or-create for every instance in the process,
                // so two callers cannot both miss and insert the same name at once; it does not
                // cover other processes.
                lock (typeof(CParametersController))
                {
                    // A blank short name, or one that Get maps to null, falls back to a lookup by
                    // name only, taking the first row with that name in any application.
                    string guidApplication = string.IsNullOrWhiteSpace( applicationShortName ) ? null : CSeldarexApplicationsGuids.Get( applicationShortName );

                    if (guidApplication == null)
                    {
                        parameter = CContext.Database.Queryable<CParameter>().Where( p => p.Name == parameterName ).FirstOrDefault();
                    }
                    else
                    {
                        parameter = CContext.Database.Queryable<CParameter>().Where( p =>
                              p.ApplicationGuid == guidApplication
                           && p.Name            == parameterName ).FirstOrDefault();
                    }

                    // The file is read on every miss, and matched by the child element Name alone,
                    // not by application.
                    if (parameter == null)
                    {
                        // A missing or malformed file throws out of this method; the public
                        // callers log it and fall back to their defaults or error codes.
                        XDocument doc = XDocument.Load(CContext.ConfigPath + Path.DirectorySeparatorChar + "DefaultParameters.xml");

                        // Picks the first top-level entry that has a child element Name whose text
                        // equals the parameter name.
                        XElement parameterElement = doc.Root.Elements().Where(
                            e => e.Elements().Any(p => p.Name.LocalName == "Name" && p.Value == parameterName)).FirstOrDefault();

                        parameter = new CParameter();
                        // With no file entry, the row takes the caller's application guid and
                        // default; its category stays unset.
                        if (parameterElement == null)
                        {
                            parameter.ApplicationGuid = guidApplication;
                            parameter.Name = parameterName;
                            parameter.DefaultValue = defaultValue;
                        }
                        else
                        {
                            // With a file entry, the caller's application and default are ignored
                            // and every field comes from the entry; a missing element leaves that
                            // field null, except Type and Level.
                            parameter.ApplicationGuid =
                                                     parameterElement.Elements().Where( e => e.Name.LocalName == "ApplicationShortName" )
                                                        .Select( e => SELDAREX_Constants.CSeldarexApplicationsGuids.Get( e.Value ) ).FirstOrDefault();

                            parameter.Category = parameterElement.Elements().Where( e => e.Name.LocalName == "Category" ).Select( e => e.Value )
                                                        .FirstOrDefault();

                            parameter.Name =     parameterElement.Elements().Where( e => e.Name.LocalName == "Name" ).Select( e => e.Value )
                                                        .FirstOrDefault();

                            // A missing Type element becomes an empty string rather than null.
                            parameter.Type =     parameterElement.Elements().Where( e => e.Name.LocalName == "Type" ).Select( e => e.Value )
                                                        .FirstOrDefault() ?? "";

                            // A missing or blank Level gives 0, but non-numeric text makes
                            // int.Parse throw, which aborts the create.
                            parameter.Level =    parameterElement.Elements().Where( e => e.Name.LocalName == "Level" )
                               .Select( e => string.IsNullOrWhiteSpace( e.Value ) ? 0 : int.Parse( e.Value ) ).FirstOrDefault();

                            parameter.DefaultValue = parameterElement.Elements().Where( e => e.Name.LocalName == "DefaultValue" ).Select( e => e.Value )
                                                        .FirstOrDefault();
                        }
                        // The new row goes straight to the database, not through Save, so creating
                        // it sends no update signal.
                        var result = CContext.Database.Save(parameter);
                        // A failed save throws so callers never get an unsaved row without a guid.
                        result.ThrowIfError();
                        // The saved copy from the result replaces the local object, so callers use
                        // the row as stored.
                        parameter = result.Result;
                    }
                }
                // The row is found or newly stored; every failure has thrown before this point.
                return parameter;
            }
        }

        #endregion
    }
}
