/*
 * Holds three private reciprocal constants: 1/128, 1/32768 and 1/2147483648.
 */
using UnityEngine;

public class MP3Importer {
	private const float const_1_div_128_ = 1.0f / 128.0f;
	private const float const_1_div_32768_ = 1.0f / 32768.0f;
	private const double const_1_div_2147483648_ = 1.0 / 2147483648;
}
