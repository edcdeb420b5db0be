/*
 * Declares one handler signature per asynchronous service operation, which callers attach to learn
 * when that operation finishes. Warning 1591, which flags public members without XML
 * documentation, is turned off before these declarations and turned back on after them.
 */
#pragma warning disable 1591

namespace Rags {
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    public delegate void CheckVersionCompletedEventHandler(object sender, CheckVersionCompletedEventArgs e);
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    public delegate void DownloadShareCompletedEventHandler(object sender, DownloadShareCompletedEventArgs e);
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    public delegate void GetShareDataSummaryCompletedEventHandler(object sender, GetShareDataSummaryCompletedEventArgs e);
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    public delegate void RegisterCompletedEventHandler(object sender, RegisterCompletedEventArgs e);
    
    /// <summary>
    /// Remove and upload pass the standard AsyncCompletedEventArgs. Their handlers can read the
    /// error, cancellation flag and user state, but get no operation-specific type as the other
    /// four do.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    public delegate void RemoveShareCompletedEventHandler(object sender, global::System.ComponentModel.AsyncCompletedEventArgs e);
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    public delegate void UploadShareCompletedEventHandler(object sender, global::System.ComponentModel.AsyncCompletedEventArgs e);
}

#pragma warning restore 1591
