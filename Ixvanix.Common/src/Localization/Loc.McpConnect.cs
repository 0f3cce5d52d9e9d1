/*
 * Gives the connect guide's texts as static properties so XAML can reach them through x:Static.
 * Each getter passes a key of the form "McpConnect.<Name>" to Get on every read, so a reader gets
 * whatever Get returns for that key at that moment.
 */
namespace Ixvanix.Common.Localization;

/// <summary>The texts of the assistant connect guide, as the guide's XAML reads them ({x:Static}).</summary>
public static partial class Loc
{
    /// <summary>
    /// Unlike the others, this property name has no McpConnect_ prefix, though its key is in the
    /// same group; XAML refers to it as Loc.HowItWorks.
    /// </summary>
    public static string HowItWorks => Get("McpConnect.HowItWorks");
    public static string McpConnect_AiChatHost => Get("McpConnect.AiChatHost");
    public static string McpConnect_AiConfiguration => Get("McpConnect.AiConfiguration");
    public static string McpConnect_ClaudeDesktop => Get("McpConnect.ClaudeDesktop");
    public static string McpConnect_ConfigMessage => Get("McpConnect.ConfigMessage");
    public static string McpConnect_Connect => Get("McpConnect.Connect");
    public static string McpConnect_ConnectMessage => Get("McpConnect.ConnectMessage");
    public static string McpConnect_ConnectStep1 => Get("McpConnect.ConnectStep1");
    public static string McpConnect_ConnectStep2 => Get("McpConnect.ConnectStep2");
    public static string McpConnect_ConnectStep3 => Get("McpConnect.ConnectStep3");
    public static string McpConnect_CursorIde => Get("McpConnect.CursorIde");
    public static string McpConnect_HowItWorksDesc => Get("McpConnect.HowItWorksDesc");
    public static string McpConnect_PlatformMcpServer => Get("McpConnect.PlatformMcpServer");
    public static string McpConnect_Prerequisite => Get("McpConnect.Prerequisite");
    public static string McpConnect_Proceed => Get("McpConnect.Proceed");
    public static string McpConnect_ProceedMessage => Get("McpConnect.ProceedMessage");
    public static string McpConnect_Step1Desc => Get("McpConnect.Step1Desc");
    public static string McpConnect_Step2Desc => Get("McpConnect.Step2Desc");
    public static string McpConnect_Step3Desc => Get("McpConnect.Step3Desc");
    public static string McpConnect_UpdateMessage => Get("McpConnect.UpdateMessage");
    /// <summary>
    /// Every key is a plain string literal, so a mismatch between a property and its key is not
    /// caught by the compiler.
    /// </summary>
    public static string McpConnect_Windows => Get("McpConnect.Windows");
}
