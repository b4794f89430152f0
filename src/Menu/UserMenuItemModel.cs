/*
 * Holds a configured user menu entry and turns it into a UserMenuItem, preferring per-culture
 * labels over the plain Label.
 */
using FendaVia.Em2s;
using Lordetro.Em2s.Application.Web.API.Abstractions.Menu;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Lordetro.Em2s.Application.Web.API.Menu
{
    public class UserMenuItemModel
    {
        public string Id { get; set; }

        public Dictionary<string, string> LocalizedLabel { get; set; }

        public string Label { get; set; }

        public string IconCssClass { get; set; }

        public Uri ExternalUrl { get; set; }

        public UserMenuItem Build()
        {
            var localizedLabel = ConvertDictionaryToLocalizeString(LocalizedLabel);
            // Only a null LocalizedLabel falls back to Label; an empty map still yields a
            // translations object whose default text stays "Default".
            localizedLabel ??= LocalizableString.FromString(Label);

            return new UserMenuItem
            {
                Id = Id,
                Icon = IconCssClass,
                Label = (string)localizedLabel,
                Url = ExternalUrl
            };
        }

        /// <summary>
        /// Each key is passed to the CultureInfo constructor, so keys must be culture names. Two
        /// keys naming the same culture make Add throw.
        /// </summary>
        internal static LocalizableString ConvertDictionaryToLocalizeString(
            Dictionary<string, string> localizedDictionary)
        {
            if (localizedDictionary == null)
            {
                return null;
            }

            var dictionary = new Dictionary<CultureInfo, string>();
            var defaultValueFirst = "Default";
            var defaultValueFirstInitialized = false;
            foreach (var keyValuePair in localizedDictionary)
            {
                //First value is set as Default
                if (!defaultValueFirstInitialized)
                {
                    // The default text is the first value in enumeration order: {"fr-FR":
                    // "Accueil", "en-US": "Home"} gives the default "Accueil".
                    defaultValueFirst = keyValuePair.Value;
                    defaultValueFirstInitialized = true;
                }

                dictionary.Add(new CultureInfo(keyValuePair.Key), keyValuePair.Value);
            }

            return LocalizableString.FromTranslations(
                new LocalizableStringTranslations(defaultValueFirst, dictionary));
        }
    }
}
