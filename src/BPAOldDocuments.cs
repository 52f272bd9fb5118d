/*
 * Defines the object shape that XmlSerializer reads and writes for one XML document. The root
 * BPAOldDocuments holds repeated patient, comment, data-transfer-log and measurement records plus
 * one settings block. Each record class is a plain bag of properties over private fields, with no
 * validation or logic. Each child element is named after its property, and the CLR type of each
 * property decides how its text is parsed. An element missing from the XML leaves the field at its
 * default: null for strings and arrays, zero for numbers, DateTime.MinValue for dates. Several
 * classes carry a string ID, but nothing here links records to one another.
 */
using System;
using System.Xml.Serialization;

namespace BPA
{
/// <summary>
/// Serializable also allows runtime serialization. DesignerCategory "code" makes Visual Studio open
/// the file as code, not in a designer. AnonymousType keeps the type out of generated schemas as a
/// named type. XmlRoot sets the root element name to the class name, with no namespace and no
/// xsi:nil form.
/// </summary>
[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
[System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
public class BPAOldDocuments {
    
    /// <summary>
    /// These array fields stay null until the serializer or a caller sets them.
    /// </summary>
    private BPAPatient[] patientField;
    
    private BPAComment[] commentField;
    
    private BPADataTransferLog[] dataTransferLogField;
    
    private BPASystemSetting systemSettingField;
    
    private BPAMeasureRec[] measureRecField;
    
    /// <summary>
    /// XmlElement on an array writes each item as its own &lt;Patient&gt; element directly under
    /// the root, with no wrapping element. Reading collects every such sibling into this array.
    /// </summary>
    [System.Xml.Serialization.XmlElementAttribute("Patient")]
    public BPAPatient[] Patient {
        get {
            return this.patientField;
        }
        set {
            this.patientField = value;
        }
    }
    
    [System.Xml.Serialization.XmlElementAttribute("Comment")]
    public BPAComment[] Comment {
        get {
            return this.commentField;
        }
        set {
            this.commentField = value;
        }
    }
    
    [System.Xml.Serialization.XmlElementAttribute("DataTransferLog")]
    public BPADataTransferLog[] DataTransferLog {
        get {
            return this.dataTransferLogField;
        }
        set {
            this.dataTransferLogField = value;
        }
    }
    
    /// <summary>
    /// With no attribute this maps to one &lt;SystemSetting&gt; child element. A null value writes
    /// no element.
    /// </summary>
    public BPASystemSetting SystemSetting {
        get {
            return this.systemSettingField;
        }
        set {
            this.systemSettingField = value;
        }
    }
    
    [System.Xml.Serialization.XmlElementAttribute("MeasureRec")]
    public BPAMeasureRec[] MeasureRec {
        get {
            return this.measureRecField;
        }
        set {
            this.measureRecField = value;
        }
    }
}

/// <summary>
/// A patient record. Each property maps to a child element with the same name, such as
/// &lt;FamilyName&gt;.
/// </summary>
[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public class BPAPatient {
    
    private string idField;
    
    private string familyNameField;
    
    private string givenNamesField;
    
    private string addressField;
    
    private string phoneEmailField;
    
    /// <summary>
    /// This is read and written as xs:dateTime text. Text in another form makes deserialization
    /// throw.
    /// </summary>
    private System.DateTime dateOfBirthField;
    
    /// <summary>
    /// Weight and Height are stored as decimal, and the code fixes no unit or range for them.
    /// </summary>
    private decimal weightField;
    
    private decimal heightField;
    
    /// <summary>
    /// Each byte field holds 0 to 255. XML text outside that range, or text that is not a number,
    /// makes the whole Deserialize call throw. The code does not define what each value means.
    /// </summary>
    private byte sexField;
    
    private byte smokerField;
    
    private byte diabeticField;
    
    private byte cholestrolField;
    
    private string familyHistoryField;
    
    private string patientNotesField;
    
    public string ID {
        get {
            return this.idField;
        }
        set {
            this.idField = value;
        }
    }
    
    public string FamilyName {
        get {
            return this.familyNameField;
        }
        set {
            this.familyNameField = value;
        }
    }
    
    public string GivenNames {
        get {
            return this.givenNamesField;
        }
        set {
            this.givenNamesField = value;
        }
    }
    
    public string Address {
        get {
            return this.addressField;
        }
        set {
            this.addressField = value;
        }
    }
    
    public string PhoneEmail {
        get {
            return this.phoneEmailField;
        }
        set {
            this.phoneEmailField = value;
        }
    }
    
    public System.DateTime DateOfBirth {
        get {
            return this.dateOfBirthField;
        }
        set {
            this.dateOfBirthField = value;
        }
    }
    
    public decimal Weight {
        get {
            return this.weightField;
        }
        set {
            this.weightField = value;
        }
    }
    
    public decimal Height {
        get {
            return this.heightField;
        }
        set {
            this.heightField = value;
        }
    }
    
    public byte Sex {
        get {
            return this.sexField;
        }
        set {
            this.sexField = value;
        }
    }
    
    public byte Smoker {
        get {
            return this.smokerField;
        }
        set {
            this.smokerField = value;
        }
    }
    
    public byte Diabetic {
        get {
            return this.diabeticField;
        }
        set {
            this.diabeticField = value;
        }
    }
    
    public byte Cholestrol {
        get {
            return this.cholestrolField;
        }
        set {
            this.cholestrolField = value;
        }
    }
    
    public string FamilyHistory {
        get {
            return this.familyHistoryField;
        }
        set {
            this.familyHistoryField = value;
        }
    }
    
    public string PatientNotes {
        get {
            return this.patientNotesField;
        }
        set {
            this.patientNotesField = value;
        }
    }
}

/// <summary>
/// A comment record with an ID, a numeric CommentID, a Degree and a date span.
/// </summary>
[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public class BPAComment {
    
    private string idField;
    
    /// <summary>
    /// ushort limits CommentID to the range 0 to 65535.
    /// </summary>
    private ushort commentIDField;
    
    private byte degreeField;
    
    private System.DateTime beginDateField;
    
    /// <summary>
    /// Nothing checks that EndDate falls on or after BeginDate.
    /// </summary>
    private System.DateTime endDateField;
    
    private string commentField;
    
    public string ID {
        get {
            return this.idField;
        }
        set {
            this.idField = value;
        }
    }
    
    public ushort CommentID {
        get {
            return this.commentIDField;
        }
        set {
            this.commentIDField = value;
        }
    }
    
    public byte Degree {
        get {
            return this.degreeField;
        }
        set {
            this.degreeField = value;
        }
    }
    
    public System.DateTime BeginDate {
        get {
            return this.beginDateField;
        }
        set {
            this.beginDateField = value;
        }
    }
    
    public System.DateTime EndDate {
        get {
            return this.endDateField;
        }
        set {
            this.endDateField = value;
        }
    }
    
    public string Comment {
        get {
            return this.commentField;
        }
        set {
            this.commentField = value;
        }
    }
}

/// <summary>
/// A data-transfer log entry with a record ID, a transfer date and a record count.
/// </summary>
[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public class BPADataTransferLog {
    
    private string idField;
    
    private uint recIDField;
    
    private System.DateTime transferDateField;
    
    /// <summary>
    /// As a byte, NumofRecord can hold at most 255. A larger value in the XML makes Deserialize
    /// throw.
    /// </summary>
    private byte numofRecordField;
    
    public string ID {
        get {
            return this.idField;
        }
        set {
            this.idField = value;
        }
    }
    
    public uint RecID {
        get {
            return this.recIDField;
        }
        set {
            this.recIDField = value;
        }
    }
    
    public System.DateTime TransferDate {
        get {
            return this.transferDateField;
        }
        set {
            this.transferDateField = value;
        }
    }
    
    public byte NumofRecord {
        get {
            return this.numofRecordField;
        }
        set {
            this.numofRecordField = value;
        }
    }
}

/// <summary>
/// The single settings block. The format strings are stored as given, and nothing here checks or
/// applies them.
/// </summary>
[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public class BPASystemSetting {
    
    private string dateFormatField;
    
    private string timeFormatField;
    
    private string metricFormatField;
    
    /// <summary>
    /// These byte settings are stored as raw numbers, and this class gives them no meaning.
    /// </summary>
    private byte eraseRecAfterReadingField;
    
    private byte showPPorMapField;
    
    private byte userWhoStandardField;
    
    private byte sysStandardField;
    
    private byte diaStandardField;
    
    private string physicianAddressField;
    
    public string DateFormat {
        get {
            return this.dateFormatField;
        }
        set {
            this.dateFormatField = value;
        }
    }
    
    public string TimeFormat {
        get {
            return this.timeFormatField;
        }
        set {
            this.timeFormatField = value;
        }
    }
    
    public string MetricFormat {
        get {
            return this.metricFormatField;
        }
        set {
            this.metricFormatField = value;
        }
    }
    
    public byte EraseRecAfterReading {
        get {
            return this.eraseRecAfterReadingField;
        }
        set {
            this.eraseRecAfterReadingField = value;
        }
    }
    
    public byte ShowPPorMap {
        get {
            return this.showPPorMapField;
        }
        set {
            this.showPPorMapField = value;
        }
    }
    
    public byte UserWhoStandard {
        get {
            return this.userWhoStandardField;
        }
        set {
            this.userWhoStandardField = value;
        }
    }
    
    public byte SysStandard {
        get {
            return this.sysStandardField;
        }
        set {
            this.sysStandardField = value;
        }
    }
    
    public byte DiaStandard {
        get {
            return this.diaStandardField;
        }
        set {
            this.diaStandardField = value;
        }
    }
    
    public string PhysicianAddress {
        get {
            return this.physicianAddressField;
        }
        set {
            this.physicianAddressField = value;
        }
    }
}

/// <summary>
/// One measurement reading, with its timestamp, the Sys, Dia, Map, PP and Pulse values, and flag
/// bytes.
/// </summary>
[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public class BPAMeasureRec {
    
    private string idField;
    
    /// <summary>
    /// uint RecID accepts values from 0 to 4294967295.
    /// </summary>
    private uint recIDField;
    
    private byte mAMField;
    
    private byte arrhythmiaField;
    
    private System.DateTime readingDateField;
    
    private byte sysField;
    
    private byte diaField;
    
    /// <summary>
    /// Map and PP are stored as read and are not derived from Sys and Dia anywhere in this class.
    /// </summary>
    private byte mapField;
    
    private byte ppField;
    
    private byte pulseField;
    
    /// <summary>
    /// Error is a raw byte. This class gives no meaning to its values.
    /// </summary>
    private byte errorField;
    
    public string ID {
        get {
            return this.idField;
        }
        set {
            this.idField = value;
        }
    }
    
    public uint RecID {
        get {
            return this.recIDField;
        }
        set {
            this.recIDField = value;
        }
    }
    
    public byte MAM {
        get {
            return this.mAMField;
        }
        set {
            this.mAMField = value;
        }
    }
    
    public byte Arrhythmia {
        get {
            return this.arrhythmiaField;
        }
        set {
            this.arrhythmiaField = value;
        }
    }
    
    public System.DateTime ReadingDate {
        get {
            return this.readingDateField;
        }
        set {
            this.readingDateField = value;
        }
    }
    
    public byte Sys {
        get {
            return this.sysField;
        }
        set {
            this.sysField = value;
        }
    }
    
    public byte Dia {
        get {
            return this.diaField;
        }
        set {
            this.diaField = value;
        }
    }
    
    public byte Map {
        get {
            return this.mapField;
        }
        set {
            this.mapField = value;
        }
    }
    
    public byte PP {
        get {
            return this.ppField;
        }
        set {
            this.ppField = value;
        }
    }
    
    public byte Pulse {
        get {
            return this.pulseField;
        }
        set {
            this.pulseField = value;
        }
    }
    
    public byte Error {
        get {
            return this.errorField;
        }
        set {
            this.errorField = value;
        }
    }
}
}
