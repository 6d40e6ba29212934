using System.ComponentModel;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Pelrovex.DataContracts.Data;

/// <summary>
/// Both serializers name the root element "Result", so the two names must change together to keep
/// the wire format the same for either one.
/// </summary>
[DataContract(Name = "Result")]
[XmlRoot(ElementName = "Result")]
public class UserRdpSessionsDTO : INotifyPropertyChanged
{
    /// <summary>
    /// UserRdpSessionID is the ID of the user rdp session
    /// </summary>
    [XmlElement(ElementName = "UserRdpSessionID")]
    [DataMember(Name = "UserRdpSessionID")]
    public int UserRdpSessionID { get; set; }

    /// <summary>
    /// SessionName is the name of current rdp session 
    /// </summary>
    [XmlElement(ElementName = "SessionName")]
    [DataMember(Name = "SessionName")]
    public string SessionName { get; set; }

    /// <summary>
    /// UserName is the username of remote user that connected the RDP session to the server
    /// </summary>
    [XmlElement(ElementName = "UserName")]
    [DataMember(Name = "UserName")]
    public string UserName { get; set; }

    /// <summary>
    /// SessionStatus is the status of the rdp active session for the user/admin on the server
    /// </summary>
    [XmlElement(ElementName = "SessionStatus")]
    [DataMember(Name = "SessionStatus")]
    public string SessionStatus { get; set; }

    /// <summary>
    /// Downtime is the length when user is idle on the current session
    /// </summary>
    [XmlElement(ElementName = "Downtime")]
    [DataMember(Name = "Downtime")]
    public int Downtime { get; set; }

    /// <summary>
    /// EntryTime is the entry time when user connect to the session
    /// </summary>
    [XmlElement(ElementName = "EntryTime")]
    [DataMember(Name = "EntryTime")]
    public DateTime EntryTime { get; set; }

    /// <summary>
    /// TerminalServerID is the ID of the terminal server that contains the rdp session
    /// </summary>
    [XmlElement(ElementName = "TerminalServerID")]
    [DataMember(Name = "TerminalServerID")]
    public Guid TerminalServerID { get; set; }

    [IgnoreDataMember]
    private bool _checked = false;

    /// <summary>
    /// Checked is the bool value that helps the client app to do some logic
    /// </summary>
    [IgnoreDataMember]
    public bool Checked
    {
        get => _checked;
        set
        {
            // PropertyChanged fires on every assignment, even when the new value equals the old
            // one, so bound listeners run each time.
            this._checked = value;
            NotifyPropertyChanged(nameof(Checked));
        }
    }

    /// <summary>
    /// Dividing by 60.0 keeps the fraction that integer division would drop, e.g. a Downtime of 90
    /// gives 1.5 minutes.
    /// </summary>
    [IgnoreDataMember]
    public double IdleInMinutes => Downtime / 60.0;

    /// <summary>
    /// Initializes a new instance of the <see cref="UserRdpSessionsDTO" /> class.
    /// </summary>
    public UserRdpSessionsDTO() { }

    /// <summary>
    /// Initializes a new instance of the <see cref="UserRdpSessionsDTO" /> class.
    /// </summary>
    /// <param name="param">The parameter.</param>
    /// <param name="serverId">The server identifier.</param>
    public UserRdpSessionsDTO(RdpSessionParams param, Guid serverId)
    {
        UserRdpSessionID = param.UserRdpSessionID;
        SessionName = param.SessionName;
        UserName = param.UserName;
        SessionStatus = param.SessionStatus;
        // Hours, minutes and seconds of idle time, all in seconds.
        Downtime = (int)param.Downtime.TimeOfDay.TotalSeconds;
        EntryTime = param.EntryTime;
        // The server ID always comes from the caller, never from param.
        TerminalServerID = serverId;
    }

    /// <summary>
    /// Occurs when [property changed].
    /// </summary>
    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    /// Notifies the property changed.
    /// </summary>
    /// <param name="propertyName">Name of the property.</param>
    protected virtual void NotifyPropertyChanged(string propertyName)
        => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
}
