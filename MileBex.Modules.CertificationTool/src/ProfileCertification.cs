#pragma warning disable 1591

/// <summary>
/// The root of a certification file: the EEP it certifies with its test cases.
/// </summary>
[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
[System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
public class ProfileCertification {
    /// <remarks/>
    public ProfileCertificationEEP EEP { get; set; }
}

/// <summary>
/// A test case: its name and tests.
/// </summary>
[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public class ProfileCertificationEEPTestCase {
    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute("Test")]
    public ProfileCertificationEEPTestCaseTest[] Test { get; set; }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string Name { get; set; }
}

/// <summary>
/// A test: its name, its steps and whether it checks the received values against their ranges.
/// </summary>
[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public class ProfileCertificationEEPTestCaseTest {
    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute("Step")]
    public ProfileCertificationEEPTestCaseTestStep[] Step { get; set; }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string Name { get; set; }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public bool ValueCheck { get; set; }
}

/// <summary>
/// The bytes a step expects in the device's telegram.
/// </summary>
[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public class ProfileCertificationEEPTestCaseTestStepDataSet {
    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute("TelegramByte")]
    public ProfileCertificationEEPTestCaseTestStepDataSetTelegramByte[] TelegramByte { get; set; }
}

/// <summary>
/// One expected byte: its value as text ("0x1F"), the bits to ignore and its allowed range.
/// </summary>
[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public class ProfileCertificationEEPTestCaseTestStepDataSetTelegramByte {
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string ignoremask { get; set; }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string minValue { get; set; }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string maxValue { get; set; }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlTextAttribute()]
    public string Value { get; set; }
}
#pragma warning restore 1591
