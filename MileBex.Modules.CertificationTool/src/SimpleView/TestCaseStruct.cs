/*
 * Builds a status tree of test cases, tests and steps that mirrors the names in the loaded test
 * case data, with every node starting as NotExecuted. Initialize also counts the tests so a
 * progress value can advance by a fixed share per finished test.
 */
using System;
using System.Linq;

namespace MileBex.Modules.CertificationTool.SimpleView
{
    public class TestCaseStruct
    {
        public string Name { get; set; }
        public TestStatus Status { get; set; }
        public Test[] TestList { get; set; }

        /// <summary>
        /// Returns the tree, the percent of progress per test and the test count; for 4 tests in
        /// all the share is 100.0 / 4 = 25.0.
        /// </summary>
        public static Tuple<TestCaseStruct[], double,int> Initialize(ProfileCertificationEEPTestCase[] listofTestCase)
        {
            TestCaseStruct[] listofTestCasestruct = new TestCaseStruct[listofTestCase.Count()];
            int numOfTest = 0;
            double incrementValue;
            for (int i = 0; i < listofTestCase.Count(); i++)
            {
                listofTestCasestruct[i] = new TestCaseStruct();
                listofTestCasestruct[i].Name = listofTestCase[i].Name;
                listofTestCasestruct[i].Status = TestStatus.NotExecuted;
                listofTestCasestruct[i].TestList = new Test[listofTestCase[i].Test.Count()];
                for (int j = 0; j < listofTestCase[i].Test.Count(); j++)
                {
                    listofTestCasestruct[i].TestList[j] = new Test();
                    listofTestCasestruct[i].TestList[j].Name = listofTestCase[i].Test[j].Name;
                    listofTestCasestruct[i].TestList[j].Status = TestStatus.NotExecuted;
                    // ValueCheck is copied from the data per test; steps keep only their name and
                    // status.
                    listofTestCasestruct[i].TestList[j].ValueCheck = listofTestCase[i].Test[j].ValueCheck;
                    listofTestCasestruct[i].TestList[j].StepList = new Step[listofTestCase[i].Test[j].Step.Count()];
                    // Counts tests across all cases, not steps, so progress moves once per test.
                    numOfTest = numOfTest + 1;
                    for (int k = 0; k < listofTestCase[i].Test[j].Step.Count(); k++)
                    {
                        listofTestCasestruct[i].TestList[j].StepList[k] = new Step();
                        listofTestCasestruct[i].TestList[j].StepList[k].Name = listofTestCase[i].Test[j].Step[k].Name;
                        listofTestCasestruct[i].TestList[j].StepList[k].Status = TestStatus.NotExecuted;
                    }
                }
            }
            // With no tests the share is 0, so no division by zero occurs.
            incrementValue = numOfTest > 0 ? 100.0 / numOfTest : 0;
            return Tuple.Create(listofTestCasestruct, incrementValue,numOfTest);
        }
    }

    public class Test
    {
        public string Name { get; set; }
        public Step[] StepList { get; set; }
        public TestStatus Status { get; set; }
        public bool ValueCheck { get; set; }
    }

    public class Step
    {
        public string Name { get; set; }
        public TestStatus Status { get; set; }
    }
}
