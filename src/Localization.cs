/*
 * Supplies user-interface text for the setup window in several languages, looked up by a string
 * key. A private two-level table maps a culture name to a key-to-text table, and the public
 * constants double as those keys. GetString walks from the current UI culture up its parent chain
 * and returns the first match, then tries English, and finally returns an empty string. Several
 * values carry a {0} placeholder that the caller must fill before showing the text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace GameSetup
{
    public class Localization
    {
        /// <summary>
        /// Keys named after screen controls; only some have entries, so the rest resolve through
        /// the fallback in GetString.
        /// </summary>
        public const String CAPABILITIES_CONTROL = "CAPABILITIES_TEXT";
        public const String CAPABILITIES_LIST_CONTROL = "CAPABILITIES_LIST_TEXT";
        public const String GAME_NAME_CONTROL = "GAME_NAME_TEXT";
        public const String GAME_VERSION_CONTROL = "GAME_VERSION_TEXT";
        public const String ACTION_BUTTON_CONTROL = "ACTION_BUTTON";
        /// <summary>
        /// No language table defines this key or the error-text key below, so GetString returns an
        /// empty string for both.
        /// </summary>
        public const String PROGRESS_TEXT_CONTROL = "PROGRESS_TEXT";
        public const String ERROR_TEXT_CONTROL = "ERROR_TEXT";

        /// <summary>
        /// Prompt texts whose {0} placeholder the caller fills; the wording differs between a fresh
        /// install and an update.
        /// </summary>
        public const String TEXT_INSTALL_GAME = "TEXT_INSTALL_GAME";
        public const String TEXT_UPDATE_GAME = "TEXT_UPDATE_GAME";
        public const String TEXT_LAUNCH_GAME = "TEXT_LAUNCH_GAME";

        /// <summary>
        /// Short single-word labels with no placeholder, unlike the prompt texts above.
        /// </summary>
        public const String TEXT_INSTALL = "TEXT_INSTALL";
        public const String TEXT_UPDATE = "TEXT_UPDATE";
        public const String TEXT_LAUNCH = "TEXT_LAUNCH";
        
        /// <summary>
        /// The two progress texts put {0} next to a percent sign, so the caller passes a number
        /// such as 42 to get "Installing 42%..." in English; the internet-error text has no
        /// placeholder.
        /// </summary>
        public const String TEXT_INSTALLING = "TEXT_INSTALLING";
        public const String TEXT_UPDATING = "TEXT_UPDATING";
        public const String TEXT_INTERNET_ERROR = "TEXT_INTERNET_ERROR";

        /// <summary>
        /// Outer keys must match CultureInfo.ToString output exactly, because GetString builds its
        /// lookup names that way and Dictionary compares them case-sensitively. Only "en" defines
        /// the game-name and action-button keys (both just "{0}"), so every other language gets
        /// them through the English fallback. "pt-BR" has no internet-error entry, so a pt-BR user
        /// reaches the "pt" table through the parent chain and sees that text. No "zh-Hans" table
        /// exists, so a zh-Hans culture resolves to "zh" through its parent.
        /// </summary>
        private static Dictionary<string, Dictionary<string, string>> LOCALIZED = new Dictionary<string, Dictionary<string, string>>{
            { "de", new Dictionary<string, string> {
                { CAPABILITIES_CONTROL, "Fähigkeiten:" },
                { CAPABILITIES_LIST_CONTROL, "• Zugriff auf deine Internetverbindung\n• Verwalte andere Apps direkt" },
                { TEXT_INSTALL_GAME, "{0} installieren?" },
                { TEXT_UPDATE_GAME, "{0} aktualisieren?" },
                { GAME_VERSION_CONTROL, "Herausgeber: ELNOLOR Entertainment AB\nVersion: {0}" },
                { TEXT_INSTALL, "installieren" },
                { TEXT_UPDATE, "Aktualisieren" },
                { TEXT_UPDATING, "{0}% aktualisieren ..." },
                { TEXT_INSTALLING, "{0}% installieren ..." },
                { TEXT_INTERNET_ERROR, "Es scheint, dass Sie derzeit offline sind. Bitte verbinden Sie sich mit dem Internet und versuchen Sie es erneut." },
                { TEXT_LAUNCH, "Starten" },
                { TEXT_LAUNCH_GAME, "{0} ist bereits installiert" },
            } },
            { "en", new Dictionary<string, string> {
                { CAPABILITIES_CONTROL, "Capabilities:" },
                { CAPABILITIES_LIST_CONTROL, "• Access your Internet connection\n• Manage other apps directly" },
                { TEXT_INSTALL_GAME, "Install {0}?" },
                { TEXT_UPDATE_GAME, "Update {0}?" },
                { TEXT_INSTALL, "Install" },
                { TEXT_UPDATE, "Update" },
                { GAME_VERSION_CONTROL, "Publisher: ELNOLOR Entertainment AB\nVersion: {0}" },
                { TEXT_INSTALLING, "Installing {0}%..." },
                { TEXT_UPDATING, "Updating {0}%..." },
                { TEXT_INTERNET_ERROR, "It looks like you are currently offline. Please connect to the Internet and try again." },
                { TEXT_LAUNCH, "Launch" },
                { TEXT_LAUNCH_GAME, "{0} is already installed" },
                { GAME_NAME_CONTROL, "{0}" },
                { ACTION_BUTTON_CONTROL, "{0}" },
            } },
            { "es", new Dictionary<string, string> {
                { CAPABILITIES_CONTROL, "Cualidades:" },
                { CAPABILITIES_LIST_CONTROL, "• Accede a tu conexión de Internet\n• Gestiona otras aplicaciones directamente" },
                { TEXT_INSTALL_GAME, "¿Instalar {0}?" },
                { TEXT_UPDATE_GAME, "¿Actualizar {0}?" },
                { GAME_VERSION_CONTROL, "Desarrolladora: ELNOLOR Entertainment AB\nVersión: {0}" },
                { TEXT_INSTALL, "Instalar" },
                { TEXT_UPDATE, "Actualizar" },
                { TEXT_UPDATING, "Actualizando: {0}\u00A0%..." },
                { TEXT_INSTALLING, "Instalando: {0}\u00A0%..." },
                { TEXT_INTERNET_ERROR, "Parece que estás sin conexión. Conéctate a internet e inténtalo de nuevo." },
                { TEXT_LAUNCH, "Iniciar" },
                { TEXT_LAUNCH_GAME, "{0} ya se ha instalado" },
            } },
            { "fr", new Dictionary<string, string> {
                { CAPABILITIES_CONTROL, "Fonctionnalités\u00A0:" },
                { CAPABILITIES_LIST_CONTROL, "• Connectez-vous à internet\n• Gérez directement les autres applications" },
                { TEXT_INSTALL_GAME, "Installer {0} ?" },
                { TEXT_UPDATE_GAME, "Mettre à jour {0} ?" },
                { GAME_VERSION_CONTROL, "Éditeur\u00A0: ELNOLOR Entertainment AB\nVersion\u00A0: {0}" },
                { TEXT_INSTALL, "Installer" },
                { TEXT_UPDATE, "Mettre à jour" },
                { TEXT_UPDATING, "Mise à jour {0}\u00A0%..." },
                { TEXT_INSTALLING, "Installation {0}\u00A0%..." },
                { TEXT_INTERNET_ERROR, "Vous êtes actuellement hors connexion. Connectez-vous à Internet, puis réessayez." },
                { TEXT_LAUNCH, "Lancer" },
                { TEXT_LAUNCH_GAME, "{0} est déjà installé" },
            } },
            { "it", new Dictionary<string, string> {
                { CAPABILITIES_CONTROL, "Funzionalità:" },
                { CAPABILITIES_LIST_CONTROL, "• Accedi alla tua connessione Internet\n• Gestisci le altre app direttamente" },
                { TEXT_INSTALL_GAME, "Installare {0}?" },
                { TEXT_UPDATE_GAME, "Aggiornare {0}?" },
                { GAME_VERSION_CONTROL, "Editore: ELNOLOR Entertainment AB\nVersione: {0}" },
                { TEXT_INSTALL, "Installa" },
                { TEXT_UPDATE, "Aggiorna" },
                { TEXT_UPDATING, "Aggiornamento al {0}%..." },
                { TEXT_INSTALLING, "Installazione al {0}%..." },
                { TEXT_INTERNET_ERROR, "Sembra che al momento non sia attiva alcuna connessione. Collegati a Internet e riprova." },
                { TEXT_LAUNCH, "Avvia" },
                { TEXT_LAUNCH_GAME, "{0} è già installato" },
            } },
            { "ja", new Dictionary<string, string> {
                { CAPABILITIES_CONTROL, "機能：" },
                { CAPABILITIES_LIST_CONTROL, "• インターネットへのアクセス\n• 他のアプリを直接管理" },
                { TEXT_INSTALL_GAME, "{0}をインストールしますか？" },
                { TEXT_UPDATE_GAME, "{0}をアップデートしますか？" },
                { GAME_VERSION_CONTROL, "発売元：ELNOLOR Entertainment AB\nバージョン：{0}" },
                { TEXT_INSTALL, "インストール" }, 
                { TEXT_UPDATE, "アップデート" },
                { TEXT_UPDATING, "アップデート中（{0}％）..." },
                { TEXT_INSTALLING, "インストール中（{0}％）..." },
                { TEXT_INTERNET_ERROR, "現在オフラインでいらっしゃいますので、インターネットに繋いでから、もう一度やり直してください。" },
                { TEXT_LAUNCH, "リリース" },
                { TEXT_LAUNCH_GAME, "{0}は既にインストールされています" },
            } },
            { "ko", new Dictionary<string, string> {
                { CAPABILITIES_CONTROL, "능력:" },
                { CAPABILITIES_LIST_CONTROL, "• 인터넷 연결 상태에 접속\n• 다른 앱 직접 관리" },
                { TEXT_INSTALL_GAME, "{0}을 설치하시겠습니까?" },
                { TEXT_UPDATE_GAME, "{0}을 업데이트하시겠습니까?" },
                { GAME_VERSION_CONTROL, "퍼블리셔: ELNOLOR Entertainment AB\n버전: {0}" },
                { TEXT_INSTALL, "설치" }, 
                { TEXT_UPDATE, "업데이트" },
                { TEXT_UPDATING, "업데이트 중 {0}%..." },
                { TEXT_INSTALLING, "설치 중 {0}%..." },
                { TEXT_INTERNET_ERROR, "현재 오프라인 상태일 수 있습니다. 인터넷에 연결하고 다시 시도하십시오." },
                { TEXT_LAUNCH, "실행" },
                { TEXT_LAUNCH_GAME, "{0} 이(가)\n 이미 설치되었습니다." },
            } },
            { "pt", new Dictionary<string, string> {
                { CAPABILITIES_CONTROL, "Funcionalidades:" },
                { CAPABILITIES_LIST_CONTROL, "• Acede à tua ligação da Internet\n• Gere outras aplicações diretamente" },
                { TEXT_INSTALL_GAME, "Instala {0}?" },
                { TEXT_UPDATE_GAME, "Atualizar {0}?" },
                { GAME_VERSION_CONTROL, "Editor: ELNOLOR Entertainment AB\nVersão: {0}" },
                { TEXT_INSTALL, "Instalar" }, 
                { TEXT_UPDATE, "Atualizar" },
                { TEXT_UPDATING, "A atualizar {0}%..." },
                { TEXT_INSTALLING, "A instalar {0}%..." },
                { TEXT_INTERNET_ERROR, "Parece que você está off-line agora. Conecte-se novamente à Internet e tente novamente." },
                { TEXT_LAUNCH, "Iniciar" },
                { TEXT_LAUNCH_GAME, "{0} já está instalado" },
            } },
            { "pt-PT", new Dictionary<string, string> {
                { CAPABILITIES_CONTROL, "Funcionalidades:" },
                { CAPABILITIES_LIST_CONTROL, "• Acede à tua ligação da Internet\n• Gere outras aplicações diretamente" },
                { TEXT_INSTALL_GAME, "Instala {0}?" },
                { TEXT_UPDATE_GAME, "Atualizar {0}?" },
                { GAME_VERSION_CONTROL, "Editor: ELNOLOR Entertainment AB\nVersão: {0}" },
                { TEXT_INSTALL, "Instalar" }, 
                { TEXT_UPDATE, "Atualizar" },
                { TEXT_UPDATING, "A atualizar {0}%..." },
                { TEXT_INSTALLING, "A instalar {0}%..." },
                { TEXT_INTERNET_ERROR, "Parece que de momento se encontra offline. Ligue-se à Internet e tente novamente." },
                { TEXT_LAUNCH, "Iniciar" },
                { TEXT_LAUNCH_GAME, "{0} já está instalado" },
            } },
            { "pt-BR", new Dictionary<string, string> {
                { CAPABILITIES_CONTROL, "Recursos:" },
                { CAPABILITIES_LIST_CONTROL, "• Acessar sua conexão à Internet\n• Gerenciar outros aplicativos diretamente" },
                { TEXT_INSTALL_GAME, "Instalar {0}?" },
                { TEXT_UPDATE_GAME, "Atualizar {0}?" },
                { GAME_VERSION_CONTROL, "Publicadora: ELNOLOR Entertainment AB\nVersão: {0}" },
                { TEXT_INSTALL, "Instalar" }, 
                { TEXT_UPDATE, "Atualizar" },
                { TEXT_UPDATING, "Atualizando {0}%..." },
                { TEXT_INSTALLING, "Instalando {0}%..." },
                { TEXT_LAUNCH, "Iniciar" },
                { TEXT_LAUNCH_GAME, "{0} já está instalado" },
            } },
            { "ru", new Dictionary<string, string> {
                { CAPABILITIES_CONTROL, "Возможности:" },
                { CAPABILITIES_LIST_CONTROL, "• Доступ к Интернет-подключению\n• Управление другими приложениями напрямую" },
                { TEXT_INSTALL_GAME, "Установить {0}?" },
                { TEXT_UPDATE_GAME, "Обновить {0}?" },
                { GAME_VERSION_CONTROL, "Издатель: ELNOLOR Entertainment AB\nВерсия: {0}" },
                { TEXT_INSTALL, "Установить" }, 
                { TEXT_UPDATE, "Обновить" },
                { TEXT_UPDATING, "Обновление {0}%..." },
                { TEXT_INSTALLING, "Установка {0}%..." },
                { TEXT_INTERNET_ERROR, "Похоже, вы сейчас не в сети. Подключитесь к Интернету и повторите попытку." },
                { TEXT_LAUNCH, "Запустить" },
                { TEXT_LAUNCH_GAME, "Игра {0} уже установлена" },
            } },
            { "zh", new Dictionary<string, string> {
                { CAPABILITIES_CONTROL, "权限：" },
                { CAPABILITIES_LIST_CONTROL, "• 访问您的网络连接\n• 直接管理其他应用程序" },
                { TEXT_INSTALL_GAME, "安装 {0}？" },
                { TEXT_UPDATE_GAME, "更新 {0}？" },
                { GAME_VERSION_CONTROL, "发行者：ELNOLOR Entertainment AB\n版本：{0}" },
                { TEXT_INSTALL, "安装" }, 
                { TEXT_UPDATE, "更新" },
                { TEXT_UPDATING, "更新中 {0}%…" },
                { TEXT_INSTALLING, "安装中 {0}%…" },
                { TEXT_INTERNET_ERROR, "您当前似乎已脱机。请连接 Internet，然后重试。" },
                { TEXT_LAUNCH, "开启" },
                { TEXT_LAUNCH_GAME, "{0} 已安装。" },
            } },
            { "zh-Hant", new Dictionary<string, string> {
                { CAPABILITIES_CONTROL, "權限：" },
                { CAPABILITIES_LIST_CONTROL, "• 存取您的網際網路連線\n• 直接管理其他應用程式" },
                { TEXT_INSTALL_GAME, "安裝 {0}？" },
                { TEXT_UPDATE_GAME, "更新 {0}？" },
                { GAME_VERSION_CONTROL, "發行者：ELNOLOR Entertainment AB\n版本：{0}" },
                { TEXT_INSTALL, "安裝" }, 
                { TEXT_UPDATE, "更新" },
                { TEXT_UPDATING, "更新中 {0}%…" },
                { TEXT_INSTALLING, "安裝中 {0}%…" },
                { TEXT_INTERNET_ERROR, "Internet 連線已中斷。" },
                { TEXT_LAUNCH, "開啟" },
                { TEXT_LAUNCH_GAME, "{0} 已安裝。" },
            } },
        };

        /// <summary>
        /// Checks the language and then the key before indexing, so a missing entry yields null
        /// instead of throwing KeyNotFoundException. The null result is how GetString tells "not
        /// here, keep looking" apart from a real text.
        /// </summary>
        private static string GetValue(string _Lang, string _Param)
        {
            if (!LOCALIZED.ContainsKey(_Lang))
                return null;
            if (!LOCALIZED[_Lang].ContainsKey(_Param))
                return null;
            return LOCALIZED[_Lang][_Param];
        }

        /// <summary>
        /// Resolves a key for the current UI culture, most specific culture first. For example,
        /// under "pt-BR" it tries "pt-BR", then "pt", then stops when it reaches the invariant
        /// culture, whose name is empty. If nothing matched, it falls back to "en", and if English
        /// also lacks the key it returns an empty string, so callers never receive null.
        /// </summary>
        public static string GetString(string _Param) 
        {
            // The empty-name test is what ends the walk: the invariant culture is the top of the
            // chain and its ToString is empty, so without this test the loop would keep going on
            // the invariant culture.
            for (CultureInfo culture = CultureInfo.CurrentUICulture; !String.IsNullOrEmpty(culture.ToString()); culture = culture.Parent)
            {
                string result = GetValue(culture.ToString(), _Param);
                if (result != null)
                    return result;
                // Stops the walk if a culture reports no parent, so the next step never reads
                // properties of a null culture.
                if (culture.Parent == null)
                    break;
            }
            // Reached when no culture in the chain has the key, for example a German user asking
            // for the game-name key. For an English UI culture this repeats a lookup that already
            // failed, which only costs a second miss.
            var englishResult = GetValue("en", _Param);
            if (englishResult != null)
                return englishResult;
            // An empty string rather than null lets callers assign or format the result without a
            // null check; the progress and error keys always end here.
            return "";
        }
    }
}
