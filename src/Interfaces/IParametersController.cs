/*
 * Declares the parameter operations reached as CContext.Controllers.Parameters. For a user, a read
 * takes the user's override first, then the user's groups, then the domain, then the install
 * value, as the tests check. A first read adds the parameter to the stored list.
 */
namespace SELDAREX_Interfaces
{
    using SELDAREX_Database;

    /// <summary>
    /// Reads, sets, lists and deletes the parameters and their overrides.
    /// </summary>
    public interface IParametersController
    {
        T GetSettingValue<T>(string category, string name, T defaultValue);
        /// <summary>
        /// Takes category and name separately; Display and Language read the same parameter as
        /// Display - Language.
        /// </summary>
        string GetSettingValue(string category, string name, string defaultValue);
        /// <summary>
        /// guidApplication is an application guid, not a short name; a guid that matches nothing
        /// yields defaultValue.
        /// </summary>
        string GetParameterValueByDomain(string guidDomain, string guidApplication, string name, string defaultValue);
        /// <summary>
        /// Gives the install default: empty for a blank one, null for a name never stored.
        /// </summary>
        string GetDefaultValue(string parameterName);
        string GetValue(string parameterName, string defaultValue, string guidUserOrDomain = null, string applicationShortName = null);
        /// <summary>
        /// Yields defaultValue when the stored text does not convert to T, for example many read as
        /// an int.
        /// </summary>
        T GetValue<T>(string parameterName, T defaultValue, string guidUserOrDomain = null, string applicationShortName = null);
        void SetValueForInstall(string parameterName, string value, string applicationShortName = null);
        void SetValueForDomain(string parameterName, string guidDomain, string value, string applicationShortName = null);
        bool SetValueForUser(string parameterName, string guidUser, string value, string applicationShortName = null);
        void SetValueForGroup(string parameterName, string guidGroup, string value, string applicationShortName = null);
        void SetValuesForGroup(string guidGroup, CMiniParameter[] miniParameters);
        void SetValueForInstall<T>(string parameterName, T value, string applicationShortName = null);
        void SetValueForDomain<T>(string parameterName, string guidDomain, T value, string applicationShortName = null);
        void SetValueForUser<T>(string parameterName, string guidUser, T value, string applicationShortName = null);
        void SetValueForGroup<T>(string parameterName, string guidGroup, T value, string applicationShortName = null);
        /// <summary>
        /// Takes a token guid, not a contact guid; an unknown token yields null.
        /// </summary>
        CMiniParameter[] GetParametersByUser(string guidToken);
        /// <summary>
        /// Gives 0 on success and -10 for an unknown token.
        /// </summary>
        int SetParametersForUser(string guidToken, CMiniParameter[] miniParameters);
        CParameter[] GetAll();
        CParameter[] GetByApplication(string applicationShortName);
        CMiniParameter GetParameter(string parameterName, string guidUser, string guidDomain);
        int SetParameter(string guidUser, CMiniParameter miniParameter);
        CTargetedParameter[] GetTargetedParametersByParameter(string guidParameter, string guidDomain);
        CResult<CParameter> Save(CParameter parameter);
        /// <summary>
        /// Refuses an empty ParameterGuid with an error message and stores nothing.
        /// </summary>
        CResult<CTargetedParameter> SaveTargetedParameter(CTargetedParameter targetedParameter);
        CResult Delete(string[] guidsParameters);
        CResult DeleteTargetedParameters(string[] guidsTargetedParameters);
    }
}
