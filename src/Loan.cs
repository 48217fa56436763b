/*
 * Generates a random loan, then sets its term and interest rate from the interest band and from
 * research unlocks. It prices a fixed daily payment with the standard amortization formula and
 * recomputes the remaining balance after each payment.
 */
using UnityEngine;
using System.Xml.Serialization;
using System.IO;

[System.Serializable]
public class Loan {
	public int Principle;
	public int Years;
	public int Interest;
	public double Balance;
	public double DailyPayment;
    public bool Taken;
	public int PaymentCounter; // number of payments paid since loan activated

	// Static method that creates a random Loan
	public static Loan GetNewLoan() {
		Loan result = new Loan();

		// Random.Range on ints excludes the maximum, so the multiplier is 1–6 and the principal is
		// 25000–150000.
		result.Principle = Random.Range(1, 7) * 25000;
		result.Balance = result.Principle;
        result.Interest = Random.Range(15, 27);
        result.Taken = false;

        // Interest 15–18 gives one year, 19–22 gives two and 23–26 gives three. For example, 21
        // gives a two-year term.
        if (result.Interest < 19)
            result.Years = 1;
        else if (result.Interest < 23)
            result.Years = 2;
        else if (result.Interest < 27)
            result.Years = 3;

        if (ResearchDB.instance.GetResearchByID("ExtendedLoans").isResearched)
            result.Years *= 2;

        if (ResearchDB.instance.GetResearchByID("LowInterest").isResearched)
            result.Interest = Mathf.CeilToInt((result.Interest / 2.0f));

		result.DailyPayment = result.getDailyPayment();
		result.PaymentCounter = 0;

		return result;
	}

    // Work out the daily payment
	private double getDailyPayment() {
        // Interest is a whole percent, so dividing by 100*365 gives the daily rate. For example,
        // 20 becomes about 0.000548.
        int daysInYear = 36500;

		double periodInterest = Interest / (double)daysInYear;
		double payments = Years * 365;
		double negativePayments = -1.0 * payments;

		double loanPayment = Principle * periodInterest / (1.0 - System.Math.Pow(1.0 + periodInterest, negativePayments));

		return loanPayment;
	}

	public void DailyPaymentPaid() {
		PaymentCounter++;

		double periodInterest = Interest / 36500.0;
		double payments = Years * 365 - PaymentCounter;
		double negativePayments = -1.0 * payments;

		// The balance is the present value of the payments still due. When PaymentCounter reaches
		// Years*365, the exponent is 0 and the balance becomes 0.
		double sum = getDailyPayment() * (1.0 - System.Math.Pow(1.0 + periodInterest, negativePayments)) / periodInterest;

		Balance = sum;
	}

	 public static string SerializeObject(Loan toSerialize)
    {
        XmlSerializer xmlSerializer = new XmlSerializer(typeof(Loan));

        using (StringWriter textWriter = new StringWriter())
        {
            xmlSerializer.Serialize(textWriter, toSerialize);
            return textWriter.ToString();
        }
    }
}
