#pragma warning disable 1591

using System;


/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public class ProfileCertificationEEP {
    
    private ProfileCertificationEEPTestCase[] testCaseField;
    
    private string rorgField;
    
    private string funcField;
    
    private string typeField;
    
    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute("TestCase")]
    public ProfileCertificationEEPTestCase[] TestCase {
        get {
            return this.testCaseField;
        }
        set {
            this.testCaseField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string rorg {
        get {
            return this.rorgField;
        }
        set {
            this.rorgField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string func {
        get {
            return this.funcField;
        }
        set {
            this.funcField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string type {
        get {
            return this.typeField;
        }
        set {
            this.typeField = value;
        }
    }
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public class ProfileCertificationEEPTestCaseTestStep {
    
    private string outboundDeviceActionField;

    private ushort timeoutInMsField;
    
    private bool timeoutInMsFieldSpecified;

    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute("DataSet")]
    public ProfileCertificationEEPTestCaseTestStepDataSet DataSetUpperCase { get; set; }

    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute("Dataset")]
    public ProfileCertificationEEPTestCaseTestStepDataSet DataSetLowerCase { get; set; }

    [System.Xml.Serialization.XmlIgnore]
    public ProfileCertificationEEPTestCaseTestStepDataSet DataSet
    {
        get => DataSetUpperCase ?? DataSetLowerCase;
        set
        {
            if (DataSetUpperCase == null && DataSetLowerCase == null)
                DataSetUpperCase = value;
            else if (DataSetUpperCase != null)
                DataSetUpperCase = value;
            else
                DataSetLowerCase = value;
        }
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string outboundDeviceAction {
        get {
            return this.outboundDeviceActionField;
        }
        set {
            this.outboundDeviceActionField = value;
        }
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public ushort timeoutInMs {
        get {
            return this.timeoutInMsField;
        }
        set {
            this.timeoutInMsField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool timeoutInMsSpecified {
        get {
            return this.timeoutInMsFieldSpecified;
        }
        set {
            this.timeoutInMsFieldSpecified = value;
        }
    }

    public string Name { get; set; }
}
#pragma warning restore 1591
