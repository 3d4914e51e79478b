/*
 * Finds OBVATO.AntidoteLib.dll beside the executing assembly the first time it is needed and
 * caches the loaded assembly in a static field. Each public method first calls InitAntidoteModule,
 * then looks up the type ServeurAntidote and one of its methods by name and invokes it statically.
 * The three AppelleAntidote methods differ only in which static field of ConstantesOutils they
 * read and pass, together with the text box, to AppelleAntidote. AntidoteIsInstalled is the only
 * member that reports a result.
 */
using System;
using System.Windows.Controls.Primitives;
using System.Reflection;
using System.IO;
using System.Windows;

namespace OBVATO.Core.UI {
    /// <summary>
    /// Reaches OBVATO.AntidoteLib.dll only through reflection, so this assembly runs without it.
    /// Every failure is swallowed and becomes false or a no-op.
    /// </summary>
    public static class AntidoteWrapper {
        /// <summary>
        /// Stays null while the DLL is absent or fails to load, so each later call checks the file
        /// again and retries the load.
        /// </summary>
        public static Assembly m_AntidoteAssembly = null;

        private static bool InitAntidoteModule() {
            if (m_AntidoteAssembly == null) {
                try {
                    // Any exception here, from building the path or from LoadFrom, is caught and
                    // leaves the field null.
                    string dllPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "OBVATO.AntidoteLib.dll");

                    if (File.Exists(dllPath)) {
                        m_AntidoteAssembly = Assembly.LoadFrom(dllPath);
                    }
                }
                catch { m_AntidoteAssembly = null; }
            }

            return m_AntidoteAssembly != null;
        }

        public static bool AntidoteIsInstalled() {
            if (!InitAntidoteModule()) {
                return false;
            }

            try {
                Type typetest = m_AntidoteAssembly.GetType("OBVATO.AntidoteLib.ServeurAntidote");
                // A missing type or method surfaces as a NullReferenceException, and a non-bool
                // return fails the cast; both are caught and reported as false.
                return (bool)typetest.GetMethod("AntidoteIsInstalled").Invoke(null, null);
            }
            catch {
                return false;
            }
        }

        public static void AppelleAntidoteCorrecteur(TextBoxBase textBox) {
            if (!InitAntidoteModule()) {
                return;
            }

            try {
                // The field is read as a static value through GetValue(null) and passed on
                // untyped, so its actual type matters only inside AntidoteLib.
                object listeOutils = m_AntidoteAssembly.GetType("OBVATO.AntidoteLib.ConstantesOutils").GetField("kModuleCorrecteur").GetValue(null);
                m_AntidoteAssembly.GetType("OBVATO.AntidoteLib.ServeurAntidote").GetMethod("AppelleAntidote").Invoke(null, new object[] { listeOutils, textBox });
            }
            catch {

            }
        }

        public static void AppelleAntidoteDictionnaire(TextBoxBase textBox) {
            if (!InitAntidoteModule()) {
                return;
            }

            try {
                object listeOutils = m_AntidoteAssembly.GetType("OBVATO.AntidoteLib.ConstantesOutils").GetField("kDictionnaireParDefaut").GetValue(null);
                m_AntidoteAssembly.GetType("OBVATO.AntidoteLib.ServeurAntidote").GetMethod("AppelleAntidote").Invoke(null, new object[] { listeOutils, textBox });
            }
            catch {
            }
        }

        public static void AppelleAntidoteGuide(TextBoxBase textBox) {
            if (!InitAntidoteModule()) {
                return;
            }

            try {
                object listeOutils = m_AntidoteAssembly.GetType("OBVATO.AntidoteLib.ConstantesOutils").GetField("kGuideParDefaut").GetValue(null);
                m_AntidoteAssembly.GetType("OBVATO.AntidoteLib.ServeurAntidote").GetMethod("AppelleAntidote").Invoke(null, new object[] { listeOutils, textBox });
            }
            catch {
            }
        }

        /// <summary>
        /// Sent by JCAntidoteBehavior when a text box that used one of the commands unloads.
        /// </summary>
        public static void InformeAntidoteQueJeMeFerme() {
            if (!InitAntidoteModule()) {
                return;
            }

            try {
                m_AntidoteAssembly.GetType("OBVATO.AntidoteLib.ServeurAntidote").GetMethod("InformeAntidoteQueJeMeFerme").Invoke(null, null);
            }
            catch {
            }
        }
    }
}
